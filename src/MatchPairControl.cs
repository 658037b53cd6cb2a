/*
 * Shows the match pair count in a text label: Reset clears it, ModifyMatchPairCount sets it, and
 * Init only stores the game board.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchPairControl : MonoBehaviour
{
    GameBoard m_gameBoard;
    public TextMeshProUGUI m_txtNumPair;

    void Start ()
    {
    }

    public void Init(GameBoard gameBoard)
    {
        m_gameBoard = gameBoard;
    }

    public void Reset()
    {
        m_txtNumPair.text = string.Empty;
    }

    public void ModifyMatchPairCount(int nMatchCount)
    {
        m_txtNumPair.text = nMatchCount.ToString();
    }
}

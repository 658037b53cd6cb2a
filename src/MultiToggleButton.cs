/*
 * Cycles the Button's Image through a list of sprites on each click, wrapping back to the first,
 * then notifies FormManager with this GameObject so the handler can read the current index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiToggleButton : MonoBehaviour
{
    Button m_button;
    int m_nIndex;
    public List<Sprite> m_lstSprite = new List<Sprite>();
    // Start is called before the first frame update
    void Start()
    {
        m_nIndex = 0;
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(() => ToggleButton());
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ToggleButton()
    {
        // Example with three sprites: index 2 becomes 3, equals Count and wraps to 0, so sprite 0
        // shows.
        ++m_nIndex;
        if (m_nIndex == m_lstSprite.Count)
        {
            m_nIndex = 0;
        }

        GetComponent<Image>().sprite = m_lstSprite[m_nIndex];

        GameMsg msg = GameMsg.Create(MsgID.GameMsg_MultiToggleButtonClicked).SetObject(gameObject);
        FormManager.GetInstance().HandleMessage(msg);
    }

    /// <summary>
    /// Setting the index does not change the displayed sprite; the next click advances from the new
    /// value.
    /// </summary>
    public int toggleIndex
    {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }
};

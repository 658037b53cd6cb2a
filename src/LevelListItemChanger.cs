/*
 * Switches a list entry's three text labels between their original colours and fixed pressed
 * colours as the pointer goes down, up, leaves and re-enters. The normal colours are read from the
 * labels in Start, so the labels' inspector colours define the unpressed look. A pressed flag lets
 * a drag off the entry restore the normal colours and a drag back on restore the pressed ones;
 * releasing always clears it. SetColorNormal and SetColorPressed apply the same colour sets from
 * outside without touching the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelListItemChanger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    List<Text> m_lstTexts = new List<Text>();
    public Text m_txtLevel ;
    Color m_levelNormal;
    Color m_levelPressed;

    public Text m_txtTime;
    Color m_timeNormal;
    Color m_timePressed;

    public Text m_txtInfo;
    Color m_infoNormal;
    Color m_infoPressed;

    Color colorNormal;
    Color colorPressed;

    Button m_button ;
    bool m_bPressed = false ;

    // Start is called before the first frame update
    void Start()
    {

        m_button = GetComponent<Button>();

        m_levelNormal = m_txtLevel.color;
        // Pressed colours are fixed here rather than read from the labels; the time and info
        // labels share the same pressed colour.
        m_levelPressed = new Color(0.6f, 0.039215688f, 0.1254902f);

        m_timeNormal = m_txtTime.color;
        m_timePressed = new Color(1f, 0.91764706f, 0.34509805f);

        m_infoNormal = m_txtInfo.color;
        m_infoPressed = new Color(1f, 0.91764706f, 0.34509805f);

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_txtLevel.color = m_levelPressed;
        m_txtTime.color = m_timePressed;
        m_txtInfo.color = m_infoPressed;
        m_bPressed = true ;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_txtLevel.color = m_levelNormal;
        m_txtTime.color = m_timeNormal;
        m_txtInfo.color = m_infoNormal;
        m_bPressed = false;
    }

    /// <summary>
    /// The flag stays set here, so if the pointer comes back before release, OnPointerEnter
    /// reapplies the pressed colours.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_bPressed)
        {
            m_txtLevel.color = m_levelNormal;
            m_txtTime.color = m_timeNormal;
            m_txtInfo.color = m_infoNormal;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (m_bPressed)
        {
            m_txtLevel.color = m_levelPressed;
            m_txtTime.color = m_timePressed;
            m_txtInfo.color = m_infoPressed;
        }
    }

    public void SetColorNormal()
    {
        m_txtLevel.color = m_levelNormal;
        m_txtTime.color = m_timeNormal;
        m_txtInfo.color = m_infoNormal;
    }

    public void SetColorPressed()
    {
        m_txtLevel.color = m_levelPressed;
        m_txtTime.color = m_timePressed;
        m_txtInfo.color = m_infoPressed;
    }
}

/*
 * Gives a stage list button its pressed look by swapping the background sprite and recoloring its
 * texts, level icon, star icon and category icon. Normal colors are captured in Awake. Pointer
 * down sets the pressed look and pointer up restores it. While the pointer is held, leaving and
 * re-entering toggles the look without ending the press. A playing category keeps its category
 * icon color through all of these changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class StageListItemChanger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public Image m_imgCategoryBg;
	public Sprite m_sprCategoryBGNormal;
	public Sprite m_sprCategoryBGPressed;
	public Image m_imgLevelIcon;
	public Image m_imgStarIcon;
	Color m_levelStarNormal;
	public Image m_imgCategoryIcon;
	Color m_iconNormal;
	Color m_iconPressed;
	Color colorPressed;
	bool m_bPressed = false;
	Button m_button;

	public bool m_bPlayingCategory = false;
	private List<TextMeshProUGUI> m_lstTexts = new List<TextMeshProUGUI>();
	private List<Color> m_lstTextNormalColor = new List<Color>();

	public bool bPlayingCategory
	{
		get
		{
			return m_bPlayingCategory;
		}
		set
		{
			m_bPlayingCategory = value;
			// Setting the property to either value paints the icon this fixed color. Later
			// handlers leave the icon alone only while the flag is true.
			m_imgCategoryIcon.color = new Color(0.176470590f, 0.411764711f, 0.207843137f);
		}
	}

	// Use this for initialization
	void Awake()
	{
		m_button = GetComponent<Button>();
		colorPressed = new Color(253.0f / 255.0f, 234.0f / 255.0f, 88.0f / 255.0f);
		m_iconNormal = m_imgCategoryIcon.color;
        m_iconPressed = new Color(152.0f / 255.0f, 7.0f / 255.0f, 32.0f / 255.0f);

		// The star icon has no color of its own captured here. Both icons return to this level
		// icon color.
		m_levelStarNormal = m_imgLevelIcon.color;

		// Texts and their starting colors go into parallel lists, so an index in one matches the
		// same text in the other.
		TextMeshProUGUI[] arrText = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
		for (int ii = 0; ii < arrText.Length; ii++)
		{
			m_lstTexts.Add(arrText[ii]);
			m_lstTextNormalColor.Add(arrText[ii].color);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		for (int ii = 0; ii < m_lstTexts.Count; ii++)
			m_lstTexts[ii].color = colorPressed;
		if (!m_bPlayingCategory)
			m_imgCategoryIcon.color = m_iconPressed;
		m_imgCategoryBg.sprite = m_sprCategoryBGPressed;
		m_imgLevelIcon.color = colorPressed;
		m_imgStarIcon.color = colorPressed;

		m_bPressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		for (int ii = 0; ii < m_lstTexts.Count; ii++)
			m_lstTexts[ii].color = m_lstTextNormalColor[ii];
		if (!m_bPlayingCategory)
			m_imgCategoryIcon.color = m_iconNormal;
		m_imgCategoryBg.sprite = m_sprCategoryBGNormal;
		m_imgLevelIcon.color = m_levelStarNormal;
		m_imgStarIcon.color = m_levelStarNormal;

		m_bPressed = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// The press flag stays set, so re-entering before release brings the pressed look back.
		if (m_bPressed)
		{
			for (int ii = 0; ii < m_lstTexts.Count; ii++)
				m_lstTexts[ii].color = m_lstTextNormalColor[ii];
			if (!m_bPlayingCategory)
				m_imgCategoryIcon.color = m_iconNormal;
			m_imgCategoryBg.sprite = m_sprCategoryBGNormal;
			m_imgLevelIcon.color = m_levelStarNormal;
			m_imgStarIcon.color = m_levelStarNormal;
		}
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (m_bPressed)
		{
			for (int ii = 0; ii < m_lstTexts.Count; ii++)
				m_lstTexts[ii].color = colorPressed;
			if (!m_bPlayingCategory)
				m_imgCategoryIcon.color = m_iconPressed;
			m_imgCategoryBg.sprite = m_sprCategoryBGPressed;
			m_imgLevelIcon.color = colorPressed;
			m_imgStarIcon.color = colorPressed;
		}
	}

	/// <summary>
	/// SetColorNormal and SetColorPressed change only the visuals. m_bPressed is untouched, so
	/// later enter and exit events still follow the real pointer state.
	/// </summary>
	public void SetColorNormal()
	{
		for (int ii = 0; ii < m_lstTexts.Count; ii++)
			m_lstTexts[ii].color = m_lstTextNormalColor[ii];
		if (!m_bPlayingCategory)
			m_imgCategoryIcon.color = m_iconNormal;
		m_imgCategoryBg.sprite = m_sprCategoryBGNormal;
		m_imgLevelIcon.color = m_levelStarNormal;
		m_imgStarIcon.color = m_levelStarNormal;
	}

	public void SetColorPressed()
	{
		for (int ii = 0; ii < m_lstTexts.Count; ii++)
			m_lstTexts[ii].color = colorPressed;
		if (!m_bPlayingCategory)
			m_imgCategoryIcon.color = m_iconPressed;
		m_imgCategoryBg.sprite = m_sprCategoryBGPressed;
		m_imgLevelIcon.color = colorPressed;
		m_imgStarIcon.color = colorPressed;
	}
}

/*
 * Fills one stage-list row for a category: its name and icon, cleared-level and star counts as
 * "done/total", and an award mark for how many of those two totals are complete.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StageListItem : MonoBehaviour
{
	public TextMeshProUGUI m_txtCategoryName;
	public Image m_imgCateogryIcon;
	public Image m_imgAward;
	public TextMeshProUGUI m_txtLevel;
	public TextMeshProUGUI m_txtStar;

	int m_nCategoryIndex;
	public StageListItemChanger m_listItemChanger;

	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public void Init(int nCategoryIndex, bool bPlayingCategory = false)
	{
		if (bPlayingCategory)
		{
			// The flag is set only when the argument is true; a false argument leaves the changer
			// as it was.
			m_listItemChanger.bPlayingCategory = true;
		}
		m_nCategoryIndex = nCategoryIndex;
		m_txtCategoryName.text = GameDB.m_layoutNames[nCategoryIndex];
		m_imgCateogryIcon.sprite = ResourceManager.GetInstance().m_sprCategoryIcon[nCategoryIndex];
		m_imgCateogryIcon.SetNativeSize();

		int nClearedBoardCount = PlayerInfo.GetInstance().GetClearLevelCount(nCategoryIndex);
		int nTotalBoardCount = GameDB.GetInstance().GetLayoutCount(nCategoryIndex);
		int nGainStarCount = PlayerInfo.GetInstance().GetGainStarCount(nCategoryIndex);
		int nTotalStarCount = GameDB.GetInstance().GetLayoutStarCount(nCategoryIndex);
		m_txtLevel.text = nClearedBoardCount + "/" + nTotalBoardCount;
		m_txtStar.text = nGainStarCount + "/" + nTotalStarCount;

		// Counts the complete totals. All levels cleared but 20 of 30 stars gives 1 and shows
		// award sprite 0, both complete gives sprite 1, and neither hides the award image.
		int nAward = 0;
		if (nClearedBoardCount == nTotalBoardCount) nAward++;
		if (nGainStarCount == nTotalStarCount) nAward++;
		if (nAward > 0)
		{
			m_imgAward.sprite = ResourceManager.GetInstance().m_sprCategoryAwardMark[nAward-1];
		}
		else
		{
			m_imgAward.gameObject.SetActive(false);
		}

	}
}

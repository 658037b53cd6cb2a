/*
 * Displays one level in the list: its number, tile and layer info, minimap, best time and up to
 * three stars, and moves itself to its slot. LevelList fills it through
 * SetLevelFromLevelListItemData when it attaches the pooled control to an entry, and drives its
 * slide through the public timing and position fields. The colour helpers copy or tint colours
 * from the m_prefab reference, matching the lists index by index.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelListItem : MonoBehaviour
{
    public UnityEngine.UI.Text m_txtLevel;
    public UnityEngine.UI.Text m_txtBestTime;
    public UnityEngine.UI.Text m_txtLevelInfo; // info about total nodes count and levels
    public UnityEngine.UI.Image m_imgMinimap;
    public GameObject m_groupStar;
    public UnityEngine.UI.Image[] m_imgStars = new UnityEngine.UI.Image[3];
    private int m_nLevel;
    /// <summary>
    /// Remaining animation time, counted down by LevelList's open and close states; m_fDelayTime
    /// holds the full duration.
    /// </summary>
    public float m_fAnimationTime = 0.0f;
    public float m_fDelayTime = 0.0f;

    /// <summary>
    /// Source of the default star layout and colours; its m_lstImages and m_lstText must be at
    /// least as long as this item's and in the same order.
    /// </summary>
    public LevelListItem m_prefab;

    private LevelListItemChanger m_colorChanger;
    public List<UnityEngine.UI.Image> m_lstImages = new List<Image>();
    public List<UnityEngine.UI.Text> m_lstText = new List<Text>();
    private bool m_bColorModified;
    public Vector3 m_vStartPos = new Vector3();
    public Vector3 m_vEndPos = new Vector3(); 

    /// <summary>
    /// The star group is moved here when the level has no score.
    /// </summary>
    private Vector3 m_vHidePosition = new Vector3(3000, 1000, 0.0f);
           
	void Start ()
	{
        m_colorChanger = GetComponent<LevelListItemChanger>();
    }

    private void SetStarSprite(int index, Sprite sprite)
    {
        if(m_imgStars[index].sprite != sprite)
        {
            m_imgStars[index].sprite = sprite;
        }
    }

    public void SetLevelFromLevelListItemData(LevelListItemData data)
    {
        m_nLevel = data.m_nLevelIndex;

        m_imgMinimap.sprite = ResourceManager.GetInstance().GetMinimapSprite(m_nLevel);

        // info text
        var layoutData = GameDB.GetInstance().GetLayout(data.m_nCategoryIndex, data.m_nLevelIndex);
        // Layers are shown as max layer + 1, e.g. max layer 2 reads as 3 Layers.
        m_txtLevelInfo.text = layoutData.m_nNodeCount + " Tiles " + (layoutData.m_nMaxLayer + 1).ToString() + " Layers";

        // The level number is shown one-based.
        m_txtLevel.text = (m_nLevel + 1).ToString();
        if (data.m_bPlayingLevel)
        {
            // The playing level gets a green tint on its minimap and is flagged as
            // colour-modified.
            colorModified = true;
            m_imgMinimap.color = new Vector4(173.0f/255.0f, 1.0f, 40.0f/255.0f, 1.0f);
        }

        ScoreData scoreData = PlayerInfo.GetInstance().GetScoreData(GameDB.GetInstance().playingCategory, data.m_nLevelIndex);
        if (scoreData == null)
        {
            m_groupStar.transform.localPosition = m_vHidePosition;
            m_txtBestTime.text = string.Empty;
        }
        else
        {
            // The star layout is restored from the prefab, since a reused control may have had its
            // group moved away for an unplayed level.
            m_groupStar.transform.localPosition = m_prefab.m_groupStar.transform.localPosition; // recover
            // Clear time is truncated to whole seconds before formatting.
            m_txtBestTime.text = GameUtil.TimeToString((int)scoreData.m_fClearTime);
            for(int i=0; i<3; i++)
            {
                m_imgStars[i].transform.localPosition = m_prefab.m_imgStars[i].transform.localPosition;
                // Earned stars use sprite 1 and the rest sprite 0, e.g. 2 stars gives 1, 1, 0.
                if(i < scoreData.m_nStarCount)
                {
                    SetStarSprite(i, ResourceManager.GetInstance().m_sprLevelStar[1]);
                }
                else
                {
                    SetStarSprite(i, ResourceManager.GetInstance().m_sprLevelStar[0]);
                }
            }
        }
        transform.localPosition = data.m_vLocalPosition; // set level list item's level position
    }

    public void SetTextColorNormal()
    {
        // Relies on Start having fetched the changer.
        m_colorChanger.SetColorNormal();
    }

    public void RecoverColorFromPrefab()
    {
        for (int i = 0; i < m_lstImages.Count; i++)
        {
            if (m_lstImages[i] != null)
            {
                m_lstImages[i].color = m_prefab.m_lstImages[i].color;
            }
        }

        for (int i = 0; i < m_lstText.Count; i++)
        {
            if(m_lstText[i] != null)
            {
                m_lstText[i].color = m_prefab.m_lstText[i].color;
            }
        }
    }

    public void SetTintColor(Vector4 color )
    {
        for (int i = 0; i < m_lstImages.Count; i++)
        {
            // The tint multiplies the prefab colour per channel, so repeated tints do not
            // compound; e.g. white times (0.5, 0.5, 0.5, 1) gives opaque grey.
            m_lstImages[i].color = m_prefab.m_lstImages[i].color * color;
        }

        for (int i = 0; i < m_lstText.Count; i++)
        {
            m_lstText[i].color = m_prefab.m_lstText[i].color * color;
        }
    }

    public bool colorModified
    {
        get { return m_bColorModified; }
        set { m_bColorModified = value; }
    }
}

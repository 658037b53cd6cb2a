/*
 * Pools the LevelListItem controls already placed under one container instead of creating new
 * ones. The constructor takes every child and parks them all, then CreateItem hands items out and
 * DeleteItem takes them back. An item counts as hidden by being moved to the hide position, not by
 * being deactivated. LevelListItemData carries a level's category, index, position and playing
 * flag, plus the control now showing it, if any.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelListItemData
{
	public int m_nCategoryIndex;
	public int m_nLevelIndex;
	public Vector3 m_vLocalPosition;

	public LevelListItem m_attachedControl;

	public bool m_bPlayingLevel;

	public LevelListItemData(int nCategoryIndex, int nLevelIndex, Vector3 vLocalPosition, bool bPlayingLevel, LevelListItem attachedControl = null)
	{
		m_nCategoryIndex = nCategoryIndex;
		m_nLevelIndex = nLevelIndex;
		m_vLocalPosition = vLocalPosition;
		m_attachedControl = attachedControl;
		m_bPlayingLevel = bPlayingLevel;
	}
}
public class ListItemRecycler
{
	private Vector3 m_vHidePosition;
	private GameObject m_container;
	private List<LevelListItem> m_lstAllItem = new List<LevelListItem>();
	private Stack<LevelListItem> m_stIdleItem = new Stack<LevelListItem>();

	public ListItemRecycler(GameObject container, Vector3 vHidePosition)
	{
		m_container = container;
		m_vHidePosition = vHidePosition;

		for (int ii=0; ii<container.transform.childCount; ii++)
		{
			m_lstAllItem.Add(container.transform.GetChild(ii).GetComponent<LevelListItem>());
		}

		HideAllItems();
	}

    public float GetItemWidth()
    {
        // Size comes from the first child, so the container needs at least one child and all items
        // are treated as equal in size.
        return m_lstAllItem[0].GetComponent<RectTransform>().rect.width;
    }
	public float GetItemHeight()
	{
        return m_lstAllItem[0].GetComponent<RectTransform>().rect.height;
    }
    public void HideAllItems()
	{
		// Clearing first keeps each child on the stack once. Children are pushed in order, so the
		// next CreateItem pops the last child.
		m_stIdleItem.Clear();

		for (int ii = 0; ii < m_lstAllItem.Count; ii++)
		{
			m_lstAllItem[ii].RecoverColorFromPrefab();
			DeleteItem(m_lstAllItem[ii]);
		}
	}

	public LevelListItem CreateItem()
	{
		// The pool never grows: once every child is handed out, callers get null.
		if (m_stIdleItem.Count <= 0)
        {
            return null;
        }

        LevelListItem newItem = m_stIdleItem.Pop();
        if (newItem.colorModified)
		{
			newItem.RecoverColorFromPrefab();
			newItem.colorModified = false;
		}
        return newItem;
	}

	public void DeleteItem(LevelListItem rmNode)
	{
		if (rmNode != null)
		{
			m_stIdleItem.Push(rmNode);
			rmNode.transform.localPosition = m_vHidePosition;
		}
	}
}

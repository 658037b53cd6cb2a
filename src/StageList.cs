/*
 * Runs a scrolling list of stage categories through four states: ready, open, normal and close.
 * Ready empties the list and waits for a start-open message. Open rebuilds the items, scrolls to
 * the category being played, then slides the main group up one screen height while fading in.
 * Normal passes item clicks to FormManager and waits for a start-close message. Close slides and
 * fades out, then returns to ready. Both animations notify FormManager when done, and a separate
 * message deactivates items lying horizontally off screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageList : MonoBehaviour, IMsgAble, IUpdateAble
{
	public GameObject m_mainGroup;
	public RectTransform m_viewport;
	public RectTransform m_contents;
	public Scrollbar m_scrollBar;
	public ScrollRect m_scrollRect;
	public Image m_prefabHead;

	Fsm<StageList> m_fsm;
	/// <summary>
	/// The contents width is read once from sizeDelta and reused, because MakeList sets sizeDelta.x
	/// to this width minus 17 and would otherwise narrow the list on every rebuild.
	/// </summary>
	float m_fContentsWidth;
	IFsmState<StageList> m_stateReady = new StateReady();
	IFsmState<StageList> m_stateOpen = new StateOpen();
	IFsmState<StageList> m_stateNormal = new StateNormal();
	IFsmState<StageList> m_stateClose = new StateClose();
	public CanvasGroup m_canvasGroup;

    StageList()
    {
		m_fsm = new Fsm<StageList>(this);
		m_fContentsWidth = 0;
    }

    private void Awake()
    {
    }

    void Start()
    {
		m_fsm.PushState(m_stateReady);
		m_contents.sizeDelta = new Vector2(700, 3250);
	}

	public void GameUpdate(float fDTime)
	{
		m_fsm.Update(fDTime);
	}

	public void HandleMessage(GameMsg msg)
	{
		switch(msg.m_id)
		{
			// This message is handled here in any state. An item is hidden when its x, offset by
			// the contents' own x, lies more than 128 units outside the screen, for example -200.
			// This branch only deactivates items.
			case MsgID.GameMsg_InActiveGameObjectOutOfScreen:
			{
				if (gameObject.activeSelf)
				{
					float screenWidth = ScreenInfo.GetInstance().screenWidth;
					for(int i = 0; i < m_contents.transform.childCount; ++i)
					{
						GameObject item = m_contents.transform.GetChild(i).gameObject;
						float x = item.transform.localPosition.x + m_contents.transform.localPosition.x;
						if (x < -128 || x > screenWidth+128)
						{
							item.SetActive(false);
						}
					}
				}
			}
			break;
			default:
			{
				m_fsm.HandleMessage(msg);
			}
			break;
		}
	}

	public void OnStageListItemClick(int nIndex)
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_StageListItemClicked).SetIntParam(nIndex));
	}

	void MakeList()
	{
		// The list is rebuilt from scratch: the header image becomes child 0 and each category
		// item follows it, and the scroll math in StateOpen.Enter relies on that order.
		GameUtil.DestroyAllChildren(0, m_contents.gameObject);
		Image image = Instantiate(m_prefabHead);
		GameUtil.TransformSetParent(m_contents.transform, image.transform);
		image.transform.localPosition = new Vector3(m_contents.rect.width/2, 0, 0);
		float head = -175;
		float margin = 0;
		float pos = head;
		float height = head;
		if (m_fContentsWidth == 0)
			m_fContentsWidth = m_contents.sizeDelta.x;
		for (int i = 0; i < GameDB.GetInstance().categoryCount; ++i)
		{
			StageListItem item = Instantiate(ResourceManager.GetInstance().m_stageListItem);
			GameUtil.TransformSetParent(m_contents.transform, item.transform);
			float itemHeight = item.GetComponent<RectTransform>().rect.height;
			item.Init(i, i == StageListPopup.GetInstance().playingCategoryIndex);
			item.transform.localPosition = new Vector3(m_fContentsWidth / 2, pos, item.transform.localPosition.z);

			// Items stack downward from -175 with no gap. With 200-high items, the first sits at
			// -175 and the second at -375, and after two items height is -575, so the final
			// contents height is 575.
			height = pos - itemHeight;
			pos = height + margin;

			// The loop index is copied because the lambda would otherwise capture the single
			// shared i, and every button would report its final value.
			int nIndex = i;
			item.GetComponent<Button>().onClick.AddListener(() => OnStageListItemClick(nIndex));
		}
		m_contents.sizeDelta = new Vector2(m_fContentsWidth-17, -height);
	}

	public class StateReady : IFsmState<StageList>
	{
		Vector3 m_vHeadOriginPosition = new Vector3();

		public override void Enter(GameMsg msg)
		{
			GameUtil.DestroyAllChildren(0, m_owner.m_contents.gameObject);
		}

		public override void Update(float fDTime)
		{
		}

		public override void HandleMessage(GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_StartOpenAnimation:
					{
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateOpen);
					}
					break;
			}
		}

	}

	public class StateOpen : IFsmState<StageList>
	{
		const float AnimationTime = 0.5f;
		const float FadeAnimationTime = 0.25f;

		float m_fFadeDTime;
		bool m_bFadeInCompleted;
		Vector3 m_vStartPos = new Vector3();
		Vector3 m_vEndPos = new Vector3();
		float m_fDTime = 0.0f;
		bool m_bAnimationCompleted = false;

		public override void Enter(GameMsg msg)
		{
			m_fFadeDTime = 0.0f;
			m_bFadeInCompleted = false;

			// The resting position is taken from the current layout, and the slide starts one
			// screen height below it.
			m_vEndPos = m_owner.m_mainGroup.transform.localPosition;
			m_vStartPos = new Vector3(m_vEndPos.x, m_vEndPos.y - ScreenInfo.GetInstance().screenHeight, m_vEndPos.z);
			m_fDTime = 0.0f;
			m_bAnimationCompleted = false;
			m_owner.m_mainGroup.transform.localPosition = m_vStartPos;

			m_owner.MakeList();

			int index = StageListPopup.GetInstance().playingCategoryIndex;
			if (index >= 0 && index < GameDB.GetInstance().categoryCount)
			{
				float contentHeight = m_owner.m_contents.rect.height;
				float viewHeight = m_owner.m_viewport.rect.height;
				float firstHeight = m_owner.m_contents.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
				// Average item height, treating every child after the header as an item.
				float itemHeight = (contentHeight - firstHeight) / (m_owner.m_contents.transform.childCount-1);
				float pos = -((itemHeight * index) + firstHeight);
				float head = -(viewHeight / 2);
				// This is the offset that centres the playing item in the viewport. Example:
				// viewport 1000, header 175, items 200 and index 3 give pos -775 and y 375. With
				// contents 1775 high, bottomY is -1400, so the contents move to 375.
				float y = head - pos + (itemHeight / 2);
				float bottomY = y - contentHeight;
				// A negative offset would scroll before the start, so the scrollbar is set to 1
				// instead. An offset that leaves the contents' bottom above the viewport's bottom
				// uses 0. Index 0 in the example above gives y -225 and takes this branch.
				if (y < 0)
				{
					m_owner.m_scrollBar.value = 1;
				}
				else if (bottomY > -viewHeight)
				{
					m_owner.m_scrollBar.value = 0;
				}
				else
				{
					m_owner.m_contents.localPosition = new Vector3(m_owner.m_contents.localPosition.x, y, m_owner.m_contents.localPosition.z);
				}
			}
			else
			{
				m_owner.m_scrollBar.value = 1;
			}

			// The list starts fully transparent. Update fades it to 1 over 0.25 seconds while the
			// slide takes 0.5 seconds.
			m_owner.m_canvasGroup.alpha = 0f;
		}

		public override void Update(float fDTime)
		{
			if (!m_bFadeInCompleted)
			{
				m_fFadeDTime += fDTime;
				if (m_fFadeDTime >= FadeAnimationTime)
				{
					m_owner.m_canvasGroup.alpha = 1f;
					m_bFadeInCompleted = true;
				}
				else
				{
					float t = (m_fFadeDTime / FadeAnimationTime);
					t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuint, t, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
					m_owner.m_canvasGroup.alpha = t;
				}
			}

			// The switch to StateNormal and the completion notice happen on the update after the
			// final position is set.
			if (m_bAnimationCompleted)
			{
				m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_ScrollListAnimationCompleted));
			}
			else
			{
				m_fDTime += fDTime;
				if (m_fDTime >= AnimationTime)
				{
					m_bAnimationCompleted = true;
					m_owner.m_mainGroup.transform.localPosition = m_vEndPos;
				}
				else
				{
					float t = (m_fDTime / AnimationTime);
					t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, t, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
					m_owner.m_mainGroup.transform.localPosition = m_vStartPos + (m_vEndPos - m_vStartPos) * t;
				}
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}

	public class StateNormal : IFsmState<StageList>
	{
		public override void Enter(GameMsg msg)
		{
		}

		public override void Update(float fDTime)
		{
		}

		public override void HandleMessage(GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_StageListItemClicked:
					{
						// Clicks are passed on only in this state, so items clicked while the list
						// is animating are dropped.
						FormManager.GetInstance().HandleMessage(msg);
					}
					break;

				case MsgID.GameMsg_StartCloseAnimation:
					{
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
					}
					break;

			}
		}
	}

	public class StateClose : IFsmState<StageList>
	{
		const float AnimationTime = 0.5f;
		const float FadeAnimationTime = 0.25f;

		float m_fFadeOutDTime;
		bool m_bFadeOutCompleted;
		Vector3 m_vStartPos = new Vector3();
		Vector3 m_vEndPos = new Vector3();
		float m_fDTime = 0.0f;
		bool m_bAnimationCompleted = false;

		public override void Enter(GameMsg msg)
		{
			m_fFadeOutDTime = 0.0f;
			m_bFadeOutCompleted = false;

			// The slide starts from wherever the group rests and moves one screen height down.
			m_vStartPos = m_owner.m_mainGroup.transform.localPosition;
			m_vEndPos = new Vector3(m_vStartPos.x, m_vStartPos.y - ScreenInfo.GetInstance().screenHeight, m_vStartPos.z);
			m_fDTime = 0.0f;
			m_bAnimationCompleted = false;
		}

		public override void Update(float fDTime)
		{
			if (!m_bFadeOutCompleted)
			{
				m_fFadeOutDTime += fDTime;
				if (m_fFadeOutDTime >= FadeAnimationTime)
				{
					m_owner.m_canvasGroup.alpha = 0f;
					m_bFadeOutCompleted = true;
				}
				else
				{
					float t = (m_fFadeOutDTime / FadeAnimationTime);
					t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInCubic, t, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
					m_owner.m_canvasGroup.alpha = 1f - t;
				}
			}

			if (m_bAnimationCompleted)
			{
				// The resting position is restored before returning to ready, so the next open
				// takes its end position from the original layout. Ready's Enter then destroys the
				// items.
				m_owner.m_mainGroup.transform.localPosition = m_vStartPos;
				m_owner.m_fsm.PopAndPushState(m_owner.m_stateReady);
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_ScrollListAnimationCompleted));
			}
			else
			{
				m_fDTime += fDTime;
				if (m_fDTime >= AnimationTime)
				{
					m_bAnimationCompleted = true;
					m_owner.m_mainGroup.transform.localPosition = m_vEndPos;
				}
				else
				{
					float t = m_fDTime / AnimationTime;
					t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuad, t, 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
					m_owner.m_mainGroup.transform.localPosition = m_vStartPos + (m_vEndPos - m_vStartPos) * t;
				}
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}
}

/*
 * A popup form for choosing a stage category and then a level, driven by a state machine. The
 * states run in this order: open fade, show the stage list, stage selection, hide the stage list,
 * show the level list, and level selection. A sub-state is pushed during level selection while the
 * level filter changes. From level selection the flow either hides the level list and returns to
 * the stage list, or closes the popup. Start sets the singleton, sizes the mask text, leaves room
 * for the banner ad and pushes the open state. Each state's Update forwards frame time to the
 * child lists. Children and iTween callbacks report completion through HandleMessage. Closing pops
 * the form through FormManager with a closed or start-new-game result.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageListPopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so GetInstance returns null before Start and after
    /// destruction.
    /// </summary>
    private static StageListPopup m_instance = null;
    /// <summary>
    /// The text is shown during transitions and hidden in the two interactive states, StateStage
    /// and StateLevel.
    /// </summary>
    public Text m_postMaskText;
    private Fsm<StageListPopup> m_fsm;
    private IFsmState<StageListPopup> m_stateOpen = new StateOpen();
    private IFsmState<StageListPopup> m_stateShowStage = new StateShowStage();
    private IFsmState<StageListPopup> m_stateStage = new StateStage();
    private IFsmState<StageListPopup> m_stateHideStage = new StateHideStage();
    private IFsmState<StageListPopup> m_stateShowLevel = new StateShowLevel();
    private IFsmState<StageListPopup> m_stateLevel = new StateLevel();
    private IFsmState<StageListPopup> m_stateLevelShowTypeChange = new StateLevelShowTypeChange();
    private IFsmState<StageListPopup> m_stateHideLevel = new StateHideLevel();
    private IFsmState<StageListPopup> m_stateClose = new StateClose();

    // Components
    public GameObject m_groupMain;
    public Button m_btnBack;
    public GameObject m_groupStage;
    public GameObject m_groupLevel;
    public GameObject m_groupButton;
    public StageList m_stageList;
    public LevelList m_levelList;
    public LevelListController m_levelListController;

    // Data
    public LevelShowType m_levelShowType;

    // Logic
    private MsgID m_retMsgID;
    /// <summary>
    /// Both indices stay -1 until SetPlayingCategory is called. They are only read through the
    /// getters.
    /// </summary>
    private int m_nPlayingCategoryIndex;
    private int m_nPlayingLevelIndex;
    /// <summary>
    /// GameDB's category and level are copied here when the open state exits. Backing out of either
    /// selection state restores them.
    /// </summary>
    private int m_nBackupCategory;
    private int m_nBackupLevel;

    // MonoBehaviour Functions
    StageListPopup()
    {
        // Set Defaults
        m_nPlayingCategoryIndex = -1;
        m_nPlayingLevelIndex = -1;

        // Initialize Fsm
        m_fsm = new Fsm<StageListPopup>(this);
    }

    public static StageListPopup GetInstance()
    {
        return m_instance;
    }

    void Start()
    {
        m_instance = this;

        // The default result is a plain close. Only picking a level changes it to StartNewGame.
        m_retMsgID = MsgID.GameMsg_StageListPopupClosed;

        // Initialize Post Masked Text
        m_postMaskText.GetComponent<RectTransform>().sizeDelta =
            new Vector2(ScreenInfo.GetInstance().screenWidth, ScreenInfo.GetInstance().screenHeight);

        // Reset Main Rect Transform
        RectTransform rt = m_groupMain.GetComponent<RectTransform>();
        // Raises the bottom edge of the main group by the banner height so the content sits above
        // the bar ad.
        rt.offsetMin = new Vector2(rt.offsetMin.x, AdManager.GetInstance().bannerHeight);

        // Initialize State
        m_fsm.PushState(m_stateOpen);

        // The bar ad shown here is hidden again in ClearResources.
        AdManager.GetInstance().ShowBarAD();
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    // Main Functions
    public void SetPlayingCategory(int nCategoryIndex, int nLevelIndex)
    {
        m_nPlayingCategoryIndex = nCategoryIndex;
        m_nPlayingLevelIndex = nLevelIndex;
    }

    public void GameUpdate(float fDTime)
    {
        // Update FSM
        m_fsm.Update(fDTime);
    }

    /// <summary>
    /// Called from every state's Update, so the child lists animate only through these forwarded
    /// frames.
    /// </summary>
    public void ChildControlUpdate(float fDTime)
    {
        m_stageList.GameUpdate(fDTime);
		m_levelList.GameUpdate(fDTime);
		m_levelListController.GameUpdate(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        m_fsm.HandleMessage(msg);
    }

    public void ClearResources()
    {
        AdManager.GetInstance().HideBarAD();
        ResourceManager.GetInstance().UnLoadMinimapSprites();
    }

    public void OnClickBack()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        // The on-screen back button uses the same path as the hardware back key. Only StateStage
        // and StateLevel react to either one.
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BtnMsgBack));
    }

    public void OnClickMoreGame()
    {
        SocialManager.GetInstance().OpenMoreGame();
    }

    private void SetActiveStageList(bool bActive)
    {
        m_groupStage.gameObject.SetActive(bActive);
    }

    private void SetActiveLevelList(bool bActive)
    {
        m_groupLevel.gameObject.SetActive(bActive);
    }

    public int playingCategoryIndex
    {
        get { return m_nPlayingCategoryIndex; }
    }

    public int playingLevelIndex
    {
        get { return m_nPlayingLevelIndex; }
    }
    // FSM
    public class StateOpen : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            float fAnimationTime = 0.5f;

            m_owner.SetActiveStageList(true);
            m_owner.SetActiveLevelList(false);

            // Fades alpha in from 0 over 0.5 s. On completion iTween calls HandleMessage on this
            // object with SceneAnimationCompleted, which moves the FSM on.
            iTween.FadeFrom(m_owner.gameObject,
                iTween.Hash(
                    "a", 0,
                    "easeType", "easeInOutQuad",
                    "time", fAnimationTime,
                    "oncompletetarget", m_owner.gameObject,
                    "oncomplete", "HandleMessage",
                    "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted))
                );
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // PopAndPushState replaces the open state rather than stacking on top of it.
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateShowStage);
                    break;
            }
        }

        public override void Exit()
        {
            // The backup is taken before any selection writes to GameDB, so restoring it undoes
            // the whole visit.
            m_owner.m_nBackupCategory = GameDB.GetInstance().playingCategory;
            m_owner.m_nBackupLevel = GameDB.GetInstance().playingLevel;
        }
    }

    public class StateShowStage : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            m_owner.SetActiveStageList(true);
            m_owner.SetActiveLevelList(false);

            // The stage list answers with ScrollListAnimationCompleted when its open animation
            // ends.
            m_owner.m_stageList.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartOpenAnimation));
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_ScrollListAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateStage);
                    break;
            }
        }
    }

    public class StateStage : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            m_owner.m_postMaskText.gameObject.SetActive(false);
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_StageListItemClicked:
                    // The chosen category is written to GameDB at once. The first int parameter
                    // carries its index.
                    GameDB.GetInstance().playingCategory = msg.m_nParam[0];
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateHideStage);
                    break;

                case MsgID.GameMsg_BtnMsgBack:
                case MsgID.System_OnKeyBack:
                    // Restores the values saved when the open state exited, undoing any category
                    // written in this visit.
                    GameDB.GetInstance().playingCategory = m_owner.m_nBackupCategory;
                    GameDB.GetInstance().playingLevel = m_owner.m_nBackupLevel;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
            }
        }

        public override void Exit()
        {
            m_owner.m_postMaskText.gameObject.SetActive(true);
        }
    }

    public class StateHideStage : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            // The stage list reports ScrollListAnimationCompleted when closed, and only then is
            // the level list shown.
            m_owner.m_stageList.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartCloseAnimation));

        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_ScrollListAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateShowLevel);
                    break;
            }
		}
    }

    public class StateShowLevel : IFsmState<StageListPopup>
    {
        /// <summary>
        /// The level state is entered only after both the list and the controller have reported, in
        /// either order. Both flags are reset in Enter because the state object is reused.
        /// </summary>
        private bool m_bListAniCompleted;
        private bool m_bControllerAniCompleted;

        public override void Enter(GameMsg msg)
        {
			m_bListAniCompleted = false;
			m_bControllerAniCompleted = false;

			m_owner.SetActiveStageList(false);
            m_owner.SetActiveLevelList(true);

            // The current show type goes in as the first int parameter, so the list opens already
            // filtered.
            m_owner.m_levelList.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartOpenAnimation).SetIntParam((int)m_owner.m_levelShowType, 0, 0));
			m_owner.m_levelListController.HandleMessage (GameMsg.Create (MsgID.GameMsg_StartOpenAnimation).SetIntParam ((int)m_owner.m_levelShowType, 0, 0));
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
			switch (msg.m_id)
            {
                case MsgID.GameMsg_ScrollListAnimationCompleted:
					m_bListAniCompleted = true;
					if (m_bListAniCompleted && m_bControllerAniCompleted) 
					{
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateLevel);
					}
                    break;
				case MsgID.GameMsg_LevelListControllerAnimationCompleted:
					m_bControllerAniCompleted = true;
					if (m_bListAniCompleted && m_bControllerAniCompleted) 
					{
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateLevel);
					}
					break;
            }
        }
    }

    public class StateLevel : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            m_owner.m_postMaskText.gameObject.SetActive(false);
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        private void ChangeShowType(LevelShowType showType)
        {
            // Picking the filter already active does nothing.
            if (m_owner.m_levelShowType != showType)
            {
                // The change state is pushed before the list is told. The list's
                // LevelListShowTypeChanged reply is therefore handled by that state, which pops
                // back here.
                m_owner.m_fsm.PushState(m_owner.m_stateLevelShowTypeChange);

                m_owner.m_levelShowType = showType;
                m_owner.m_levelList.HandleMessage(GameMsg.Create(MsgID.GameMsg_ChangeLevelListShowType).SetIntParam((int)showType, 0, 0));
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_LevelListShowStageClicked:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateHideLevel);
                    break;
                case MsgID.GameMsg_LevelListShowAllClicked:
                    ChangeShowType(LevelShowType.Show_All);
                    break;
                case MsgID.GameMsg_LevelListShowPlayedClicked:
                    ChangeShowType(LevelShowType.Show_Played);

                    break;
                case MsgID.GameMsg_LevelListShowUnPlayedClicked:
                    ChangeShowType(LevelShowType.Show_UnPlayed);
                    break;
                case MsgID.GameMsg_LevelListItemClicked:
                    // The category was already set in StateStage. Setting the level and the
                    // StartNewGame result makes closing start that game.
                    GameDB.GetInstance().playingLevel = msg.m_nParam[0];
                    m_owner.m_retMsgID = MsgID.GameMsg_StartNewGame;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                case MsgID.System_OnKeyBack:
                case MsgID.GameMsg_BtnMsgBack:
                    // Backing out from the level list closes the whole popup rather than returning
                    // to the stage list, and restores the backup.
                    GameDB.GetInstance().playingCategory = m_owner.m_nBackupCategory;
                    GameDB.GetInstance().playingLevel = m_owner.m_nBackupLevel;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
            }
        }

        public override void Exit()
        {
            m_owner.m_postMaskText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs when the show-type change state pops. It hides the mask again, because the change
        /// state showed it.
        /// </summary>
        public override void Resume(IFsmState<StageListPopup> poppedState)
        {
            m_owner.m_postMaskText.gameObject.SetActive(false);
        }
    }

    public class StateLevelShowTypeChange : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            // The mask stays visible until the list reports that re-filtering is finished.
            m_owner.m_postMaskText.gameObject.SetActive(true);
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_LevelListShowTypeChanged:
                    // Popping returns to StateLevel, whose Resume then runs.
                    m_owner.m_fsm.PopState();
                    break;
            }
        }
    }

    public class StateHideLevel : IFsmState<StageListPopup>
    {
		private bool m_bListAniCompleted;
		private bool m_bControllerAniCompleted;

        public override void Enter(GameMsg msg)
        {
			// Reset on each entry because the same state object is reused every time the level
			// list is hidden.
			m_bListAniCompleted = false;
			m_bControllerAniCompleted = false;

			m_owner.m_levelList.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartCloseAnimation));
			m_owner.m_levelListController.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartCloseAnimation));
		}

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_ScrollListAnimationCompleted:
					m_bListAniCompleted = true;
					if (m_bListAniCompleted && m_bControllerAniCompleted) {
						// Returns to StateShowStage, which reactivates the stage list and replays
						// its open animation.
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateShowStage);
					}
                    break;

				case MsgID.GameMsg_LevelListControllerAnimationCompleted:
					m_bControllerAniCompleted = true;
					if (m_bListAniCompleted && m_bControllerAniCompleted) {
						m_owner.m_fsm.PopAndPushState(m_owner.m_stateShowStage);
					}
					break;
            }
        }
    }

    public class StateClose : IFsmState<StageListPopup>
    {
        public override void Enter(GameMsg msg)
        {
            float fAnimationTime = 0.4f;

            // Only active lists are stopped and told to deactivate their off-screen items before
            // the fade.
            if (m_owner.m_stageList.gameObject.activeSelf)
            {
                m_owner.m_stageList.m_scrollRect.StopMovement();
                m_owner.m_stageList.HandleMessage(GameMsg.Create(MsgID.GameMsg_InActiveGameObjectOutOfScreen));
            }
            if (m_owner.m_levelList.gameObject.activeSelf)
            {
                m_owner.m_levelList.m_scrollRect.StopMovement();
                m_owner.m_levelList.HandleMessage(GameMsg.Create(MsgID.GameMsg_InActiveGameObjectOutOfScreen));
            }

            // Both groups fade over the same 0.4 s. Only the main group's fade has a completion
            // callback, and that callback finishes the close.
            iTween.FadeTo(m_owner.m_groupButton,
                iTween.Hash(
                    "a", 0,
                    "easeType", "easeOutCubic",
                    "time", fAnimationTime
                ));
            iTween.FadeTo(m_owner.m_groupMain,
                iTween.Hash(
                    "a", 0,
                    "easeType", "easeOutCubic",
                    "time", fAnimationTime,
                    "oncompletetarget", m_owner.gameObject,
                    "oncomplete", "HandleMessage",
                    "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted))
                );
        }

        public override void Update(float fDTime)
        {
            m_owner.ChildControlUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // Removes this form through FormManager and hands over m_retMsgID as the
                    // result: closed, or StartNewGame after a level pick.
                    FormManager.GetInstance().PopFormByObject(m_owner, m_owner.m_retMsgID);
                    break;
            }
        }
    }
}

/*
 * Builds and animates a scrolling list of level entries for the playing category, filtered by a
 * show type, through a stack-based state machine. MakeList lays out one LevelListItemData per
 * shown level and sizes the content. ItemDynamicRecreate attaches pooled LevelListItem controls
 * only to entries near the screen and releases the rest. Incoming messages move the machine from
 * Ready into Open (items slide up), Normal (clicks forwarded), Close (items slide down) or
 * ChangeShowType (Close, then Open with the new filter), and each finished animation is reported
 * to FormManager. GameUpdate steps the machine before re-attaching controls every frame.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class LevelList : MonoBehaviour, IMsgAble, IUpdateAble
{
    public RectTransform m_viewport;
    public RectTransform m_contents;
    public Scrollbar m_scrollBar;
    public ScrollRect m_scrollRect;
    /// <summary>
    /// Stack-based machine: states push a child and react in Resume when that child pops, so Ready
    /// or Normal sits at the bottom while Open, Close or ChangeShowType run above it.
    /// </summary>
    private Fsm<LevelList> m_fsm;
    /// <summary>
    /// Filter read by MakeList; set from the first integer parameter of the open or
    /// change-show-type message before Open is entered.
    /// </summary>
    private LevelShowType m_levelShowType;
    private ListItemRecycler m_listItemRecycler;

    private LevelList()
    {
        m_fsm = new Fsm<LevelList>(this);
    }

    /// <summary>
    /// Each state is created once and reused, so its list and flag persist between visits and are
    /// reset in Enter.
    /// </summary>
    private IFsmState<LevelList> m_stateReady = new StateReady();
    private IFsmState<LevelList> m_stateOpen = new StateOpen();
    private IFsmState<LevelList> m_stateNormal = new StateNormal();
    private IFsmState<LevelList> m_stateChangeShowType = new StateChangeShowType();
    private IFsmState<LevelList> m_stateClose = new StateClose();

    /// <summary>
    /// One entry per level that passes the show-type filter, in display order; the list position
    /// differs from the level index whenever levels are filtered out.
    /// </summary>
    private List<LevelListItemData> m_lstItemData = new List<LevelListItemData>();
    /// <summary>
    /// Position in m_lstItemData of the level being played, or -1 when it is filtered out or in
    /// another category; StateOpen scrolls it into view.
    /// </summary>
    private int m_nFocusLevelIndex = -1;

    public class StateReady : IFsmState<LevelList>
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
                case MsgID.GameMsg_StartOpenAnimation:
                    {
                        m_owner.m_levelShowType = (LevelShowType)msg.m_nParam[0];
                        // Pushed rather than replaced, so Ready stays underneath and its Resume
                        // runs when Open pops.
                        m_owner.m_fsm.PushState(m_owner.m_stateOpen);
                    }
                    break;
            }
        }

        public override void Resume(IFsmState<LevelList> poppedState)
        {
            if (poppedState == m_owner.m_stateOpen)
            {
                // Ready is replaced by Normal only after the open animation, so clicks and close
                // or filter messages are handled from then on.
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_ScrollListAnimationCompleted));
            }
        }
    }

    public class StateOpen : IFsmState<LevelList>
    {
        /// <summary>
        /// Base slide duration; each further visible item adds 0.05 s, staggering the arrivals.
        /// </summary>
        private const float AnimationTime = 0.5f;
        private bool m_bAnimationCompleted = false;
        private List<LevelListItem> m_lstAniItem = new List<LevelListItem>();

        public override void Enter(GameMsg msg)
        {
            m_lstAniItem.Clear();
            m_bAnimationCompleted = false;
            // The entries are rebuilt first so the focus index and content height used below match
            // the current filter.
            m_owner.MakeList();

            // Centres the playing level when there is more than one entry. Example: content 1000
            // high, 10 entries, viewport 400, focus 3 gives pitch 100, fYPos -300, top -200+300+50
            // = 150 and bottom -850, so the content moves to y 150; focus 0 gives top -150 and
            // focus 9 gives bottom -250, which instead snap the scrollbar to the top or the
            // bottom.
            if(m_owner.m_lstItemData.Count > 1 && m_owner.m_nFocusLevelIndex != -1 &&
                m_owner.m_nFocusLevelIndex < m_owner.m_lstItemData.Count && m_owner.m_lstItemData.Count > 0)
            {
                float fContentHeight = m_owner.m_contents.rect.height;
                float fViewPortHeight = m_owner.m_viewport.rect.height;
                // Average slot height, which also spreads the start offset and margins that
                // MakeList adds.
                float fItemHeight = fContentHeight / m_owner.m_lstItemData.Count;
                float fYPos = -fItemHeight * m_owner.m_nFocusLevelIndex;
                float fYPosTopView = -(fViewPortHeight / 2.0f);
                float fYPosContentTop = fYPosTopView - fYPos + (fItemHeight / 2.0f); // limit top
                float fYPosContentBottom = fYPosContentTop - fContentHeight; // limit bottom
                if (fYPosContentTop < 0)
                {
                    m_owner.m_scrollBar.value = 1.0f;
                }
                else if(fYPosContentBottom > -fViewPortHeight) // bottom
                {
                    m_owner.m_scrollBar.value = 0.0f;
                }
                else
                {
                    m_owner.m_contents.localPosition = new Vector3(m_owner.m_contents.localPosition.x, fYPosContentTop, m_owner.m_contents.localPosition.z);
                }
            }
            else
            {
                // With one or no entry, or no focused level, the list starts scrolled to the top.
                m_owner.m_scrollBar.value = 1.0f;
            }
            
            if(m_owner.m_lstItemData.Count == 0)
            {
                return; // no level
            }

            // Controls are attached for the new scroll position before they are collected for
            // animation.
            m_owner.ItemDynamicRecreate();

            float fScreenHeight = ScreenInfo.GetInstance().screenHeight;
            int nIndex = 0;
            for (int i = 0; i < m_owner.m_lstItemData.Count; i++)
            {
                LevelListItem item = m_owner.m_lstItemData[i].m_attachedControl;
                if (item == null)
                {
                    continue;
                }

                // Same visibility window as ItemDynamicRecreate, from 128 above the viewport top
                // to 128 below one screen height, e.g. y in [-2048, 128] on a 1920-high screen;
                // items outside it are left in place.
                float fWorldYPos = item.transform.localPosition.y + m_owner.m_contents.transform.localPosition.y;
                if (fWorldYPos > 128.0f || fWorldYPos < -(fScreenHeight + 128.0f))
                {
                    continue;
                }

                m_lstAniItem.Add(item);
                // Item n lasts 0.5 + 0.05n s, e.g. 0.6 s for the third visible item; m_fDelayTime
                // keeps that full duration as the divisor for the progress ratio.
                item.m_fAnimationTime = AnimationTime + nIndex * 0.05f;
                item.m_fDelayTime = item.m_fAnimationTime;
                item.m_vStartPos = item.transform.localPosition;
                // Each item starts two screen heights below its slot and is moved there at once,
                // so the first drawn frame shows it off-screen.
                item.m_vStartPos.y = item.transform.localPosition.y - fScreenHeight * 2.0f;
                item.m_vEndPos = item.transform.localPosition;
                item.transform.localPosition = item.m_vStartPos;
                nIndex++;
            }
        }
        public override void Update(float fDTime)
        {
            // Pops one frame after every item has finished, so the final eased position is drawn
            // first; with no animated items it pops on the second Update.
            if (m_bAnimationCompleted)
            {
                m_owner.m_fsm.PopState();
            }
            else
            {
                // Assumed finished until an item with time left clears the flag.
                m_bAnimationCompleted = true;
                for (int i = 0; i < m_lstAniItem.Count; i++)
                {
                    var item = m_lstAniItem[i];
                    if (item.m_fAnimationTime > 0.0f)
                    {
                        m_bAnimationCompleted = false;
                        item.m_fAnimationTime -= fDTime;
                        item.m_fAnimationTime = Mathf.Max(0.0f, item.m_fAnimationTime);
                        // Progress from 0 to 1, e.g. an item of 0.6 s with 0.3 s left is at 0.5
                        // before easing.
                        float fRatio = (1.0f - item.m_fAnimationTime / item.m_fDelayTime);
                        float fEasedRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRatio
                            , 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
                        item.transform.localPosition = item.m_vStartPos + (item.m_vEndPos - item.m_vStartPos) * fEasedRatio;
                    }
                }
            }
        }
        public override void HandleMessage(GameMsg msg)
        {

        }
        public override void Exit()
        {
            m_lstAniItem.Clear();
        }
    }
    public class StateNormal : IFsmState<LevelList>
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
                // Clicks are forwarded only in this state, so clicks during open, close or filter
                // animations are dropped.
                case MsgID.GameMsg_LevelListItemClicked:
                    {
                        FormManager.GetInstance().HandleMessage(msg);
                    }
                    break;
                case MsgID.GameMsg_StartCloseAnimation:
                    // Pushed, not replaced, so Resume below decides where to go once the close
                    // finishes.
                    m_owner.m_fsm.PushState(m_owner.m_stateClose);
                    break;
                case MsgID.GameMsg_ChangeLevelListShowType:
                    {
                        m_owner.m_levelShowType = (LevelShowType)msg.m_nParam[0];
                        m_owner.m_fsm.PushState(m_owner.m_stateChangeShowType);
                    }
                    break;
            }
        }

        public override void Resume(IFsmState<LevelList> poppedState)
        {
            if (poppedState == m_owner.m_stateClose)
            {
                // After closing, the list drops back to Ready and waits for the next open message.
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateReady);
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_ScrollListAnimationCompleted));
            }
            else if (poppedState == m_owner.m_stateChangeShowType)
            {
                // ChangeShowType has already run Close and Open by the time it pops, so only the
                // completion notice remains.
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListShowTypeChanged));
            }
        }
    }
    public class StateChangeShowType : IFsmState<LevelList>
    {
        /// <summary>
        /// Close is stacked over this state at once; the switch then runs through Resume: Close
        /// pops, Open is pushed and rebuilds the list with the new show type, Open pops, and this
        /// state pops back to Normal.
        /// </summary>
        public override void Enter(GameMsg msg)
        {
            m_owner.m_fsm.PushState(m_owner.m_stateClose);
            // Stops inertial scrolling so the content does not drift during the transition.
            m_owner.m_scrollRect.StopMovement();
        }
        public override void Update(float fDTime)
        {

        }
        public override void HandleMessage(GameMsg msg)
        {

        }
        public override void Resume(IFsmState<LevelList> poppedState)
        {
            if (poppedState == m_owner.m_stateClose)
            {
                m_owner.m_fsm.PushState(m_owner.m_stateOpen);
            }
            else if (poppedState == m_owner.m_stateOpen)
            {
                m_owner.m_fsm.PopState();
            }
        }
    }
        
    public class StateClose : IFsmState<LevelList>
    {
        private const float AnimationTime = 0.5f;
        private bool m_bAnimationCompleted = false;
        private List<LevelListItem> m_lstAniItem = new List<LevelListItem>();

        public override void Enter(GameMsg msg)
        {
            // Scroll inertia is stopped before start positions are captured, so items slide from
            // where they are now.
            m_owner.m_scrollRect.StopMovement();
            m_lstAniItem.Clear();
            m_bAnimationCompleted = false;
            // With no child controls nothing is animated and the state pops after two updates.
            if (m_owner.m_contents.childCount == 0)
            {
                return;
            }

            float fContentHeight = m_owner.m_contents.rect.height + 32.0f;
            float fScreenHeight = ScreenInfo.GetInstance().screenHeight;
            for (int i = 0; i < m_owner.m_lstItemData.Count; i++)
            {
                LevelListItem item = m_owner.m_lstItemData[i].m_attachedControl;
                if (item == null)
                {
                    continue;
                }

                float fWorldYPos = item.transform.localPosition.y + m_owner.m_contents.transform.localPosition.y;
                if (fWorldYPos > 128.0f || fWorldYPos < -(fScreenHeight + 128.0f))
                {
                    continue;
                }

                m_lstAniItem.Add(item);
                float fDelayTime = UnityEngine.Random.Range(0.2f, 0.4f);
                // Unlike opening, every item uses the same 0.5 s and accelerates downward
                // (EaseInQuad) to two screen heights below its slot.
                item.m_fAnimationTime = AnimationTime;
                item.m_fDelayTime = item.m_fAnimationTime;
                item.m_vStartPos = item.transform.localPosition;
                item.m_vEndPos = item.transform.localPosition;
                item.m_vEndPos.y = item.transform.localPosition.y - fScreenHeight * 2.0f;
            }
        }
        public override void Update(float fDTime)
        {
            if (m_bAnimationCompleted)
            {
                m_owner.m_fsm.PopState();
            }
            else
            {
                m_bAnimationCompleted = true;
                for (int i = 0; i < m_lstAniItem.Count; i++)
                {
                    var item = m_lstAniItem[i];
                    if (item.m_fAnimationTime > 0.0f)
                    {
                        m_bAnimationCompleted = false;
                        item.m_fAnimationTime -= fDTime;
                        item.m_fAnimationTime = Mathf.Max(0.0f, item.m_fAnimationTime);
                        float fRatio = (1.0f - item.m_fAnimationTime / item.m_fDelayTime);
                        float fEasedRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuad, fRatio
                             , 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
                        item.transform.localPosition = item.m_vStartPos + (item.m_vEndPos - item.m_vStartPos) * fEasedRatio;
                    }
                }
            }
        }
        public override void HandleMessage(GameMsg msg)
        {

        }
        public override void Exit()
        {
            m_lstAniItem.Clear();
        }
    }

    private void Start()
    {
        // The recycler is created here or by GameUpdate or MakeList, whichever runs first, because
        // messages can arrive before Start.
        CheckListItemRecycler();
        SetDefaultState();
    }

    void CheckListItemRecycler()
    {
        if (m_listItemRecycler == null)
        {
            // Pool of item controls parented to the content transform; created once and kept for
            // the component's life.
            m_listItemRecycler = new ListItemRecycler(m_contents.gameObject, new Vector3(1000.0f, 1000.0f));
        }
    }

    /// <summary>
    /// Two passes over all entries: the first returns the control of each entry outside the
    /// visibility window to the recycler, the second gives a control to each entry inside it that
    /// has none. All returns therefore happen before any CreateItem call. The window test uses the
    /// entry's stored layout position, not the control's transform, so items displaced by an
    /// animation keep their controls.
    /// </summary>
    public void ItemDynamicRecreate()
    {
        float fScreenHeight = ScreenInfo.GetInstance().screenHeight;

        for (int i = 0; i < m_lstItemData.Count; i++)
        {
            var data = m_lstItemData[i];
            float fWorldYPos = data.m_vLocalPosition.y + m_contents.transform.localPosition.y;
            if (fWorldYPos > 128.0f || fWorldYPos < -(fScreenHeight + 128.0f))
            {
                if (data.m_attachedControl != null)
                {
                    m_listItemRecycler.DeleteItem(data.m_attachedControl);
                    data.m_attachedControl = null;
                }
            }
        }

        for (int i = 0; i < m_lstItemData.Count; i++)
        {
            var data = m_lstItemData[i];
            float fWorldYPos = data.m_vLocalPosition.y + m_contents.transform.localPosition.y;
            if (fWorldYPos > 128.0f || fWorldYPos < -(fScreenHeight + 128.0f))
            {
                continue;
            }
            if (data.m_attachedControl == null)
            {
                // A null result leaves the entry without a control; it is retried on the next
                // call.
                LevelListItem item = m_listItemRecycler.CreateItem();
                if (item != null)
                {
                    int nLevelIndex = data.m_nLevelIndex;
                    data.m_attachedControl = item;
                    // Fills the control from the entry's data and moves it to the entry's
                    // position.
                    data.m_attachedControl.SendMessage("SetLevelFromLevelListItemData", data);
                   
                    // A reused control still holds its previous entry's listener, so that listener
                    // is removed before this level is bound.
                    data.m_attachedControl.GetComponent<Button>().onClick.RemoveAllListeners();
                    // Captures the level index within the category, which is the value the click
                    // message carries.
                    data.m_attachedControl.GetComponent<Button>().onClick.AddListener(delegate { OnLevelListItemClick(nLevelIndex); });
                }
            }
        }
    }

    /// <summary>
    /// The machine is stepped before re-attaching, so controls follow the current scroll position
    /// each frame.
    /// </summary>
    public void GameUpdate(float fDTime)
    {
        CheckListItemRecycler();
        m_fsm.Update(fDTime);
        ItemDynamicRecreate();
    }

    private void SetDefaultState()
    {
        // Pushes Ready only into an empty machine, so repeated calls change nothing.
        if (m_fsm.topState == null)
        {
            m_fsm.PushState(m_stateReady);
        }
    }

    public void HandleMessage(GameMsg msg)
    {
        // Messages can arrive before Start, so the default state is ensured first.
        SetDefaultState();
        switch (msg.m_id)
        {
            case MsgID.GameMsg_InActiveGameObjectOutOfScreen:
                // 처리 안 함
                break;
            default:
                {
                    m_fsm.HandleMessage(msg);
                }
                break;
        }
    }

    /// <summary>
    /// The button sound plays even when the current state ignores the click.
    /// </summary>
    public void OnLevelListItemClick(int nIndex)
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListItemClicked).SetIntParam(nIndex, 0, 0));
    }

    void MakeList()
    {
        CheckListItemRecycler();
        // Reset so that a filtered-out playing level leaves no focus.
        m_nFocusLevelIndex = -1;
        float fStartYPosition = 24.0f;
        float fYMargin = 10.0f;

        float fContentWidth = m_contents.sizeDelta.x;
        // Entries are placed downward from y -24. Example with item height 100 and three entries:
        // they sit at -24, -134 and -244, fLocalYPos ends at -354 and fTotalHeight at -344, so the
        // content height is 344 + 24 = 368 (24 above and below plus 300 of items and 20 of
        // margins); with no entries the height is 38.
        float fLocalYPos = -fStartYPosition;
        float fTotalHeight = -fStartYPosition;

        float fItemWidth = m_listItemRecycler.GetItemWidth();
        float fItemHeight = m_listItemRecycler.GetItemHeight();

        int nCategory = GameDB.GetInstance().playingCategory;
        int nLevelCount = GameDB.GetInstance().playingCategoryLevelCount;
        // Pooled controls are hidden before the entries that own them are discarded;
        // ItemDynamicRecreate later attaches controls to the new entries.
        m_listItemRecycler.HideAllItems();

        m_lstItemData.Clear();

        // Minimap sprites for the category are loaded before any item looks them up by level
        // index.
        ResourceManager.GetInstance().LoadMinimapSprites(nCategory);

        int nItemCount = 0;
        for (int i = 0; i < nLevelCount; i++)
        {
            ScoreData data = PlayerInfo.GetInstance().GetScoreData(nCategory, i);
            // Show_Played keeps only levels with score data and Show_UnPlayed only those without;
            // any other show type keeps all.
            if(m_levelShowType == LevelShowType.Show_Played && data == null ||
                m_levelShowType == LevelShowType.Show_UnPlayed && data != null)
            {
                continue;
            }

            Vector3 vLocalPosition = new Vector3(fContentWidth / 2f, fLocalYPos);

            bool bPlayingLevel = nCategory == StageListPopup.GetInstance().playingCategoryIndex
                && i == StageListPopup.GetInstance().playingLevelIndex;
            if(bPlayingLevel)
            {
                // The focus is a position within the filtered list, because StateOpen computes
                // offsets from it.
                m_nFocusLevelIndex = nItemCount;
            }

            LevelListItem itemControl = null;
            m_lstItemData.Add(new LevelListItemData(GameDB.GetInstance().playingCategory, i, vLocalPosition, bPlayingLevel, itemControl));

            if (itemControl != null)
            {
                itemControl.SendMessage("SetLevelFromLevelListItemData", m_lstItemData[m_lstItemData.Count - 1]);

                int nLevelIndex = i;
                itemControl.GetComponent<Button>().onClick.AddListener(delegate { OnLevelListItemClick(nLevelIndex); });
            }

            fTotalHeight = fLocalYPos - fItemHeight;
            fLocalYPos = fTotalHeight - fYMargin;
            nItemCount++;
        }

        // Steps back over the last margin to the bottom edge of the last item.
        fTotalHeight = fLocalYPos + fYMargin;
        m_contents.sizeDelta = new Vector2(fContentWidth, -(fTotalHeight - fStartYPosition));
    }
}

/*
 * Drives a pop-out group in which child 0 is a background panel, the last child is the main toggle
 * button and the children between are pop-out buttons. A four-state machine (Close, Spread, Open,
 * Shrink), advanced each frame and fed click messages, runs 0.5 second eased slide-and-fade
 * animations and makes buttons interactable only in the resting states. An optional partner group
 * is told to shrink when this one spreads, and neither reacts to its main button while the other
 * is animating. An optional TimeControl slides 120 units up while a group is open and stays there
 * when opening passes from one partner to the other. Child clicks made while open are forwarded to
 * FormManager with the child's index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro ;

public class PocketButtonContainer : MonoBehaviour
{
    /// <summary>
    /// 0 places child buttons at positive x and hides the background one panel-width to the left; 1
    /// mirrors both; any other value spreads the children along y and leaves the background in
    /// place.
    /// </summary>
    public int m_nSpreadDirection;

    /// <summary>
    /// When false, OnButtonClick ignores all clicks, but the state machine keeps running.
    /// </summary>
    public bool m_bInteractable = true;

    /// <summary>
    /// Optional partner group that is shrunk when this one spreads; null means no coordination.
    /// </summary>
    PocketButtonContainer m_coupleControl;

    private Vector3 m_vTimeControlOriginPos = new Vector3();
    private Vector3 m_vTimeControlHidePos = new Vector3();

    TimeControl m_timeControl;
    Fsm<PocketButtonContainer> m_fsm;
    Image m_imgBG;
    /// <summary>
    /// The spread position is the background's authored position; the origin is that position
    /// shifted by the panel width, set in Start.
    /// </summary>
    Vector3 m_vBGSpreadPos;
    Vector3 m_vBGOriginPos;
    /// <summary>
    /// Width of the main button, combined with the margin to space the spread positions.
    /// </summary>
    float m_fBaseItemSize;
    float m_fItemMargin;

    /// <summary>
    /// One instance per state, kept so IsOpen, IsClose and IsInAnimationState can compare the top
    /// state by reference.
    /// </summary>
    IFsmState<PocketButtonContainer> m_stateClose = new StateClose();
    IFsmState<PocketButtonContainer> m_stateSpread = new StateSpread();
    IFsmState<PocketButtonContainer> m_stateOpen = new StateOpen();
    IFsmState<PocketButtonContainer> m_stateShrink = new StateShrink();

    // 所有按钮
    List<GameObject> m_lstGameObject = new List<GameObject>();
    /// <summary>
    /// Parallel lists built in Start from child 1 onward, sharing one index; the last entry is
    /// always the main button and the rest are child buttons.
    /// </summary>
    List<Button> m_lstButton = new List<Button>();
    List<Image> m_lstButtonImage = new List<Image>();
    List<TextMeshProUGUI> m_lstButtonText = new List<TextMeshProUGUI>();
    /// <summary>
    /// Image colours captured in Start; SetChildButtonAlpha reuses their RGB and replaces only the
    /// alpha.
    /// </summary>
    List<Vector4> m_lstButtonColor = new List<Vector4>();
    List<Vector3> m_lstChildButtonSpreadPos = new List<Vector3>();
    /// <summary>
    /// Original label texts, kept because ShowChildButtonText blanks the labels while the group is
    /// not open.
    /// </summary>
    List<string> m_lstText = new List<string>();
    Vector3 m_vButtonBasePosition = new Vector3();

    void Start()
    {
        // Child 0 must be the background Image; every later child must be a Button with an Image,
        // with a TextMeshProUGUI as its own first child.
        m_imgBG = transform.GetChild(0).GetComponent<Image>();
        m_vBGOriginPos = m_vBGSpreadPos = m_imgBG.transform.localPosition;
        if (m_nSpreadDirection == 0)
        { // 展开方向向左
            // Example: a background at x 300 with width 200 hides at x 100 and slides back to 300
            // when spreading.
            m_vBGOriginPos[0] = m_vBGSpreadPos[0] - m_imgBG.GetComponent<RectTransform>().rect.width ;
        }
        else if (m_nSpreadDirection == 1)
        {
            m_vBGOriginPos[0] = m_vBGSpreadPos[0] + m_imgBG.GetComponent<RectTransform>().rect.width;
        }
        m_imgBG.transform.localPosition = m_vBGOriginPos;
        int nIndex = 0;
        for (int i = 1; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            m_lstGameObject.Add(child);
            m_lstButton.Add(child.GetComponent<Button>());
            m_lstButtonImage.Add(child.GetComponent<Image>());
            m_lstButtonText.Add(child.transform.GetChild(0).GetComponent<TextMeshProUGUI>());
            m_lstButtonColor.Add(m_lstButtonImage[nIndex].color);
            m_lstText.Add(m_lstButtonText[nIndex].text);
            // Copied per iteration so each listener captures its own index rather than the counter
            // shared by the loop.
            int nButtonIndex = nIndex;
            m_lstButton[nIndex].onClick.AddListener(() => OnButtonClick(nButtonIndex));
            ++nIndex;
        }
        m_fBaseItemSize = m_lstButtonImage[m_lstButtonImage.Count - 1].rectTransform.rect.width ;
        m_fItemMargin = 88.0f;

        if (transform.childCount > 1)
        {
            // The stack point is the second listed button's position, moved 100 units in x for
            // directions 0 and 1; all child buttons start there.
            m_vButtonBasePosition = m_lstGameObject[1].transform.localPosition;
            if (m_nSpreadDirection == 0)
            { // 展开方向向左
                m_vButtonBasePosition = new Vector3(m_vButtonBasePosition.x - 100, m_vButtonBasePosition.y, m_vButtonBasePosition.z);
            }
            else if (m_nSpreadDirection == 1)
            { // 展开方向向右
                m_vButtonBasePosition = new Vector3(m_vButtonBasePosition.x + 100, m_vButtonBasePosition.y, m_vButtonBasePosition.z);
            }

            for (int i = 0; i < m_lstGameObject.Count - 1; i++)
            {
                m_lstGameObject[i].transform.localPosition = m_vButtonBasePosition;
            }
        }

        // One spread position per child button: i runs from 1 to childCount-2, matching list
        // indices 0 to Count-2 after GetChildSpreadPos subtracts one.
        for (int i = 1; i < transform.childCount - 1; ++i)
        {
            m_lstChildButtonSpreadPos.Add(GetChildSpreadPos(i));
        }

        ShowChildButtonText(false);

        // The machine starts in Close, whose Enter disables and hides the child buttons, so at
        // first only the main button is usable.
        m_fsm = new Fsm<PocketButtonContainer>(this);
        m_fsm.PushState(m_stateClose);
    }

    void Update()
    {
        m_fsm.Update(Time.deltaTime);
    }

    public void OnButtonClick(int nIndex)
    {
        if (m_bInteractable == false)
        {
            return;
        }
        // The last list entry is the main button; any other index is a child button and is sent on
        // with its index.
        if (nIndex == m_lstButton.Count - 1)
        { // 主按钮点击
            SoundManager.GetInstance().PlaySound(SoundIndex.Button);
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_MainButtonClicked));
        }
        else
        {
            SoundManager.GetInstance().PlaySound(SoundIndex.Button);
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ChildButtonChicked).SetIntParam(nIndex, 0, 0));
        }
    }

    void EnableMainButton(bool enable)
    {
        m_lstButton[m_lstButton.Count - 1].interactable = enable;
    }

    void EnableChildButton(bool enable)
    {
        for (int i = 0; i < m_lstButton.Count - 1; ++i)
        {
            m_lstButton[i].interactable = enable;
        }
    }

    void ShowChildButton(bool bShow)
    {
        SetChildButtonAlpha(bShow ? 1.0f : 0.0f);
    }

    void ShowChildButtonText(bool bShow)
    {
        for (int i = 0; i < m_lstButtonText.Count - 1; ++i)
        {
            m_lstButtonText[i].text = bShow ? m_lstText[i] : string.Empty;
        }
    }

    void SetChildButtonAlpha(float fAlpha)
    {
        for (int i = 0; i < m_lstButtonImage.Count - 1; ++i)
        {
            m_lstButtonImage[i].color = new Vector4(m_lstButtonColor[i][0], m_lstButtonColor[i][1], m_lstButtonColor[i][2], fAlpha);
        }
    }

    public bool IsOpen()
    {
        return m_fsm.topState == m_stateOpen;
    }

    public bool IsClose()
    {
        return m_fsm.topState == m_stateClose;
    }

    /// <summary>
    /// Example for direction 0 with a main width of 100 and margin 88: i=1 gives x 100+44+0=144,
    /// i=2 gives 232; only x (or y for other directions) changes, and the other coordinates stay at
    /// the stack point.
    /// </summary>
    Vector3 GetChildSpreadPos(int nIndex)
    {
        --nIndex;
        Vector3 result = m_vButtonBasePosition;
        if (m_nSpreadDirection == 0)
        { // 展开方向向左
            result[0] = m_fBaseItemSize + m_fItemMargin/2 + m_fItemMargin * nIndex;
        }
        else if (m_nSpreadDirection == 1)
        { // 展开方向向右
            result[0] = -(m_fBaseItemSize + m_fItemMargin / 2 + m_fItemMargin * nIndex);
        }
        else if (m_nSpreadDirection == 2)
        {
            result[1] = m_fBaseItemSize + m_fItemMargin / 2 + m_fItemMargin * nIndex;
        }
        else
        {
            result[1] = m_fBaseItemSize + m_fItemMargin / 2 + m_fItemMargin * nIndex;
        }
        return result;
    }


    public PocketButtonContainer coupleControl
    {
        get { return m_coupleControl; }
        set { m_coupleControl = value; }
    }

    public TimeControl timeControl
    {
        get { return m_timeControl; }
        // Takes the control's current position as its resting place, so it must be assigned while
        // the control is at rest; the hidden position is 120 units higher in y.
        set 
        { 
            m_timeControl = value;
            m_vTimeControlHidePos = m_vTimeControlOriginPos = m_timeControl.transform.localPosition;
            m_vTimeControlHidePos[1] = m_vTimeControlHidePos[1] + 120;
        }
    }

    /// <summary>
    /// Only the Open state reacts, by shrinking without moving the TimeControl back; Close, Spread
    /// and Shrink ignore this message.
    /// </summary>
    public void OnCoupleControlSpreading()
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_CoupleControlSpreading));
    }

    /// <summary>
    /// Acts only from Open and reuses the main-click path, so nothing happens if the partner is
    /// animating at that moment.
    /// </summary>
    public void MakeClosedState()
    {
        if (m_fsm.topState == m_stateOpen)
        {
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_MainButtonClicked));
        }
    }

    public bool IsInAnimationState()
    {
        return m_fsm.topState == m_stateSpread || m_fsm.topState == m_stateShrink;
    }

    public class StateClose : IFsmState<PocketButtonContainer>
    {
        public override void Enter(GameMsg msg)
        {
            // Child buttons stay transparent and non-interactive while closed; only the main
            // button responds.
            m_owner.EnableMainButton(true);
            m_owner.EnableChildButton(false);
            m_owner.ShowChildButton(false);
        }

        public override void Update(float fDTime)
        {
        }

        public override void HandleMessage(GameMsg msg)
        {
            MsgID msgID = msg.m_id;
            switch (msgID)
            {
                case MsgID.GameMsg_MainButtonClicked:
                    {
                        // Clicks are dropped while the partner is animating, so the two groups
                        // never animate at the same time.
                        if (m_owner.coupleControl == null || 
                            m_owner.coupleControl != null && m_owner.coupleControl.IsInAnimationState() == false)
                        { // 另一个按钮没有动画
                            // Records whether the partner was open before telling it to shrink;
                            // Spread gets this flag so the TimeControl, already hidden by the
                            // partner, is not moved again.
                            bool bWasOpen = false;
                            if (m_owner.coupleControl != null)
                            {
                                bWasOpen = m_owner.coupleControl.IsOpen();
                                m_owner.coupleControl.OnCoupleControlSpreading();
                            }
                            m_owner.m_fsm.PopAndPushState(m_owner.m_stateSpread, GameMsg.Create(MsgID.None).SetBooleanParam(bWasOpen, false,false));         
                        }
                         
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public class StateSpread : IFsmState<PocketButtonContainer>
    {
        const float AnimationTime = 0.5f;
        float m_fAnimationTime;
        bool m_bCoupleControlIsOpen;
        public override void Enter(GameMsg msg)
        {
            m_bCoupleControlIsOpen = msg.m_bParam[0];
            m_fAnimationTime = 0.0f;
            m_owner.EnableMainButton(false);
            m_owner.EnableChildButton(false);
            m_owner.ShowChildButton(true);
            m_owner.SetChildButtonAlpha(0.0f);

            // This repeated notice reaches a partner already in Shrink or Close, and both of those
            // states ignore it.
            if (m_owner.coupleControl != null)
            {
                m_owner.coupleControl.OnCoupleControlSpreading();
            }
        }

        public override void Update(float fDTime)
        {
            // Time is clamped to 0.5 s so the last animated frame lands exactly on t=1; the switch
            // to Open happens on the following frame.
            if (m_fAnimationTime < AnimationTime)
            {
                m_fAnimationTime += fDTime;
                m_fAnimationTime = Mathf.Min(m_fAnimationTime, AnimationTime);
                float t = m_fAnimationTime / AnimationTime;
                // The eased t drives the TimeControl, background, child positions and alpha
                // together.
                t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInOutCubic, t, 0, 1, 1, 0.5f, 0.5f);

                if (m_owner.m_timeControl != null && m_bCoupleControlIsOpen == false)
                {
                    m_owner.m_timeControl.transform.localPosition = m_owner.m_vTimeControlOriginPos + (m_owner.m_vTimeControlHidePos - m_owner.m_vTimeControlOriginPos) * t;
                }
                m_owner.m_imgBG.transform.localPosition = m_owner.m_vBGOriginPos + (m_owner.m_vBGSpreadPos - m_owner.m_vBGOriginPos) * t;
                for (int i = 0; i < m_owner.m_lstGameObject.Count - 1; ++i)
                {
                    m_owner.m_lstGameObject[i].transform.localPosition = m_owner.m_vButtonBasePosition + (m_owner.m_lstChildButtonSpreadPos[i] - m_owner.m_vButtonBasePosition)*t;
                }
                m_owner.SetChildButtonAlpha(t);
            }
            else
            {
                // Labels return only after the animation ends; Open's Enter then makes the buttons
                // interactable.
                m_owner.ShowChildButtonText(true);
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateOpen);
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
        }
    }

    public class StateOpen : IFsmState<PocketButtonContainer>
    {
        public override void Enter(GameMsg msg)
        {
            m_owner.EnableMainButton(true);
            m_owner.EnableChildButton(true);
        }

        public override void HandleMessage(GameMsg msg)
        {
            MsgID msgID = msg.m_id;
            switch (msgID)
            {
                case MsgID.GameMsg_MainButtonClicked:
                case MsgID.GameMsg_CoupleControlSpreading:
                    {
                        if (m_owner.coupleControl == null ||
                            m_owner.coupleControl != null && m_owner.coupleControl.IsInAnimationState() == false)
                        { // 另一个按钮没有动画
                            // The flag tells Shrink whether the partner caused it; in that case
                            // the TimeControl stays hidden for the partner.
                            m_owner.m_fsm.PopAndPushState(m_owner.m_stateShrink, GameMsg.Create(MsgID.None).SetBooleanParam(msgID == MsgID.GameMsg_CoupleControlSpreading,false,false));
                        }
                    }
                    break;
                case MsgID.GameMsg_ChildButtonChicked:
                    {
                        // Forwards the child index together with this GameObject so the receiver
                        // can tell which group was clicked.
                        FormManager.GetInstance().HandleMessage(
                            GameMsg.Create(MsgID.GameMsg_PocketButtonClicked).SetIntParam(msg.m_nParam[0], 0, 0).SetObject(m_owner.gameObject));
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public class StateShrink : IFsmState<PocketButtonContainer>
    {
        const float AnimationTime = 0.5f;
        float m_fAnimationTime;
        bool m_bOtherControlShowed = false;
        public override void Enter(GameMsg msg)
        {
            m_bOtherControlShowed = msg.m_bParam[0];
            m_fAnimationTime = 0.0f;
            m_owner.EnableMainButton(false);
            m_owner.EnableChildButton(false);
            m_owner.ShowChildButtonText(false);
        }

        public override void Update(float fDTime)
        {
            if (m_fAnimationTime < AnimationTime)
            {
                m_fAnimationTime += fDTime;
                m_fAnimationTime = Mathf.Min(m_fAnimationTime, AnimationTime);
                float t = m_fAnimationTime / AnimationTime;
                t = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInOutCubic, t, 0, 1, 1,0.5f, 0.5f);

                if (m_owner.m_timeControl != null && m_bOtherControlShowed == false)
                {
                    // Moves the TimeControl from hidden back to rest unless the partner is taking
                    // over.
                    m_owner.m_timeControl.transform.localPosition = m_owner.m_vTimeControlHidePos + (m_owner.m_vTimeControlOriginPos - m_owner.m_vTimeControlHidePos) * t;
                }
                m_owner.m_imgBG.transform.localPosition = m_owner.m_vBGSpreadPos + (m_owner.m_vBGOriginPos - m_owner.m_vBGSpreadPos)*t;
                for (int i = 0; i < m_owner.m_lstGameObject.Count - 1; ++i)
                {
                    m_owner.m_lstGameObject[i].transform.localPosition = m_owner.m_lstChildButtonSpreadPos[i] + (m_owner.m_vButtonBasePosition-m_owner.m_lstChildButtonSpreadPos[i]) * t;
                }
                // Alpha falls from 1 to 0 as the buttons slide back to the stack point; Close then
                // disables them.
                m_owner.SetChildButtonAlpha(1.0f -t);
            }
            else
            {
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
        }
    }
};

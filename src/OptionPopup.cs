/*
 * Builds an options screen whose sliders and toggles become GameMsg messages, and a four-state
 * machine applies those messages to GameOption. Start records the tile index and three show flags,
 * works out the collapsed and expanded bottom offsets of the main panel, and pushes StateOpen.
 * StateOpen fades the canvas in while sliding the panel open, then hands over to StateNormal. Only
 * StateNormal writes settings; StateReset dims the popup around a reset alert and returns to
 * StateNormal once the alert answers. StateClose tells the form behind about changed settings,
 * animates out and pops this form.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionPopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble
{
    /// <summary>
    /// Created in the constructor so it exists before Start pushes the first state; GameUpdate and
    /// HandleMessage both go straight into it.
    /// </summary>
    private Fsm<OptionPopup> m_fsm;
    /// <summary>
    /// One instance per state, reused on every transition, so each state's Enter must reset any
    /// counters and flags it keeps.
    /// </summary>
    private IFsmState<OptionPopup> m_stateOpen = new StateOpen();
    private IFsmState<OptionPopup> m_stateNormal = new StateNormal();
    private IFsmState<OptionPopup> m_stateClose = new StateClose();
    private IFsmState<OptionPopup> m_stateReset = new StateReset();

    public GameObject m_groupGameReset;
    public GameObject m_groupButton;
    public GameObject m_groupMain;
    public Slider m_bgmControl;
    public Slider m_efmControl;
    public Slider m_brightnessControl;
    public Toggle m_autoZoomInControl;
    public Toggle m_highlightControl;
    public Toggle m_useMatchAnimation;
    public Toggle m_autoReshuffleControl;
    public Toggle m_showGageControl;
    public Toggle m_showPairCountControl;
    public Toggle m_showTimeControl;
    public Text m_postMask;
    public GameObject m_groupBackgroundArts;
    public GameObject m_groupTileArts;
    public GameObject[] m_groups = new GameObject[3];
    /// <summary>
    /// Values seen when the popup opened; StateClose compares against them so the form behind only
    /// hears about settings that actually changed.
    /// </summary>
    int m_nPrevTileIndex;
    bool m_bPrevShowGage, m_bPrevShowPair, m_bPrevShowTime;

    /// <summary>
    /// Bottom offset of the main panel when collapsed (m_fMinOffset) and when fully open
    /// (m_fMaxOffset, the banner ad height); both slide animations interpolate offsetMin.y between
    /// these two.
    /// </summary>
    RectTransform m_mainGroupRT;
    float m_fMinOffset, m_fMaxOffset;
    public CanvasGroup m_canvasGroup;
    private OptionPopup()
    {
        m_fsm = new Fsm<OptionPopup>(this);
    }

    void Start () 
    {
        // The reset section is shown only after at least one level has been cleared.
        if(PlayerInfo.GetInstance().GetTotalClearLevelCount() <= 0)
            m_groupGameReset.SetActive(false);

        m_nPrevTileIndex = GameOption.GetInstance().tileIndex;
        m_bPrevShowGage = GameOption.GetInstance().showGage;
        m_bPrevShowPair = GameOption.GetInstance().showPair;
        m_bPrevShowTime = GameOption.GetInstance().showTime;

        m_mainGroupRT = m_groupMain.GetComponent<RectTransform>();
        // Example: screenHeight 1280 and offsetMax.y -100 give 1280 - (100 + 98) = 1082, the
        // offsetMin.y that the opening slide starts from and the closing slide ends at.
        m_fMinOffset = ScreenInfo.GetInstance().screenHeight - (-m_mainGroupRT.offsetMax.y + 98);
        m_fMaxOffset = AdManager.GetInstance().bannerHeight;

        // Must come after the offsets are set, because StateOpen.Enter places the panel at
        // m_fMinOffset.
        m_fsm.PushState(m_stateOpen);
        // The bar ad shown here is hidden again in ClearResources.
        AdManager.GetInstance().ShowBarAD();
    }

    /// <summary>
    /// Per-frame tick from outside; all animation timing lives in whichever state is current.
    /// </summary>
    public void GameUpdate(float fDTime)
    {
        m_fsm.Update(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        m_fsm.HandleMessage(msg);
    }

    public void ClearResources()
    {
        AdManager.GetInstance().HideBarAD();
    }

    /// <summary>
    /// Copies the stored settings into the controls. Setting these values can raise the controls'
    /// change events, and the resulting messages only take effect if the current state is
    /// StateNormal.
    /// </summary>
    void InitControl()
    {
        m_bgmControl.value = GameOption.GetInstance().backgroundSoundRatio;
        m_efmControl.value = GameOption.GetInstance().effectSoundRatio;
        m_brightnessControl.value = GameOption.GetInstance().tileShadowRatio;

        m_autoZoomInControl.isOn = GameOption.GetInstance().useAutoZoomIn;
        m_highlightControl.isOn = GameOption.GetInstance().useDefaultHighlight;
        m_useMatchAnimation.isOn = GameOption.GetInstance().useMatchAnimation;
        m_autoReshuffleControl.isOn = GameOption.GetInstance().useAutoReshuffle;
        m_showGageControl.isOn = GameOption.GetInstance().showGage;
        m_showPairCountControl.isOn = GameOption.GetInstance().showPair;
        m_showTimeControl.isOn = GameOption.GetInstance().showTime;


        // A background choice's Toggle sits on the first child of its slot, while a tile choice's
        // Toggle is on the slot itself; the stored indices must be within the child counts.
        m_groupBackgroundArts.transform.GetChild(GameOption.GetInstance().backgroundIndex).GetChild(0).GetComponent<Toggle>().isOn = true;
        m_groupTileArts.transform.GetChild(GameOption.GetInstance().tileIndex).GetComponent<Toggle>().isOn = true;
    }
	
    /// <summary>
    /// Button handlers only play a click and post a message; the current state decides whether
    /// anything happens.
    /// </summary>
    public void OnClickBack()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BtnMsgBack));
    }

    public void OnClickGameReset()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BtnResetGame));
    }

    public void OnClickMoreGame()
    {
        SocialManager.GetInstance().OpenMoreGame();
    }

    /// <summary>
    /// Slider handlers pass the new value as the float parameter, which StateNormal reads back from
    /// m_fParam[0].
    /// </summary>
    public void OnBGMSlideChanged(Slider control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BGMRatioChanged).SetFloatParam(control.value));
    }

    public void OnEFMSlideChanged(Slider control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_EFMRatioChanged).SetFloatParam(control.value));
    }

    public void OnBrightnessChanged(Slider control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BrightnessRatioChanged).SetFloatParam(control.value));
    }

    /// <summary>
    /// Toggle handlers pass isOn as the boolean parameter, which StateNormal reads back from
    /// m_bParam[0].
    /// </summary>
    public void OnAutoZoomInChanged(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_UseAutoZoomInChanged).SetBooleanParam(control.isOn));
    }

    public void OnDefaultTileHighlightChanged(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_UseDefaultTileHighlightChanged).SetBooleanParam(control.isOn));
    }

    public void OnTileMatchChanged(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_UseTileMatchAnimationChanged).SetBooleanParam(control.isOn));
    }

    public void OnAutoReshuffleChanged(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_UseAutoReshuffleChanged).SetBooleanParam(control.isOn));
    }

    public void OnShowGageChanged(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShowGageChanged).SetBooleanParam(control.isOn));
    }

    public void OnShowPairCount(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShowPairChanged).SetBooleanParam(control.isOn));
    }

    public void OnShowTime(Toggle control)
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShowTimeChanged).SetBooleanParam(control.isOn));
    }

    public void OnBackgroundArtChanged(int nIndex)
    {
        // Nothing is sent when the toggle at nIndex is off, so only a selection, not a
        // deselection, updates backgroundIndex.
        if(m_groupBackgroundArts.transform.GetChild(nIndex).GetChild(0).GetComponent<Toggle>().isOn)
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BackgroundArtChanged).SetIntParam(nIndex));
    }

    public void OnTileArtChanged(int nIndex)
    {
        // Same filter as for background art: only a tile toggle that is on sends its index.
        if(m_groupTileArts.transform.GetChild(nIndex).GetComponent<Toggle>().isOn)
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileArtChanged).SetIntParam(nIndex));
    }

    /// <summary>
    /// Opening animation: a 1 s fade-in runs alongside a short wait followed by a 0.5 s panel
    /// slide, and StateNormal is entered only when both have finished.
    /// </summary>
    public class StateOpen : IFsmState<OptionPopup>
    {
        const float FadeAnimationTime = 1.0f;
        int m_nStep = 0;
        float m_fDTime = 0;
        float m_fFadeDTime = 0;
        bool m_bFadeCompleted = false;
        bool m_bSpreadCompleted = false;

        public StateOpen()
        {

        }

        /// <summary>
        /// The state object is reused, so every entry clears its progress.
        /// </summary>
        public override void Enter(GameMsg msg)
        {
            m_nStep = 0;
            m_fDTime = 0;
            m_fFadeDTime = 0;
            m_bFadeCompleted = false;
            m_bSpreadCompleted = false;

            // Starts fully transparent with the panel collapsed; the background art choices stay
            // hidden until StateNormal shows them.
            m_owner.m_canvasGroup.alpha = 0;
            m_owner.m_postMask.gameObject.SetActive(true);

            m_owner.InitControl();
            m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, m_owner.m_fMinOffset);
            m_owner.m_groupBackgroundArts.SetActive(false);
        }

        public override void Update(float fDTime)
        {
            // Fade and slide advance independently in the same call. Whichever finishes last
            // triggers the move to StateNormal, which is why both completion branches test both
            // flags.
            if (m_bFadeCompleted == false)
            {
                //fade in
                m_fFadeDTime += fDTime;
                if (m_fFadeDTime >= FadeAnimationTime)
                {
                    m_owner.m_canvasGroup.alpha = 1;
                    m_bFadeCompleted = true;
                    if (m_bSpreadCompleted && m_bFadeCompleted)
                    {
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    }
                }
                else
                {
                    // Example: 0.5 s into the fade gives a ratio of 0.5, which EaseOutQuad
                    // reshapes before it becomes the alpha.
                    float fRatio = m_fFadeDTime / FadeAnimationTime;
                    fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRatio);

                    m_owner.m_canvasGroup.alpha = fRatio;
                }
            }

            // Step 0 waits until more than 0.15 s has passed; any time beyond 0.15 s is dropped
            // when m_fDTime is reset.
            if (m_nStep == 0)
            {
                m_fDTime += fDTime;
                if(m_fDTime > 0.15f)
                {
                    m_fDTime = 0;
                    m_nStep += 1;
                }
            }
            else if (m_nStep == 1)
            {
                //spread
                float fTotalTime = 0.5f;
                // Step 1 slides offsetMin.y from m_fMinOffset to m_fMaxOffset over 0.5 s; step 2
                // does nothing further.
                m_fDTime += fDTime;
                if (m_fDTime >= fTotalTime)
                {
                    // Snaps exactly to the end value so the last eased frame can't leave the panel
                    // short of it.
                    m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, m_owner.m_fMaxOffset);
                    m_bSpreadCompleted = true;
                    m_nStep += 1;
                    if (m_bSpreadCompleted && m_bFadeCompleted)
                    {
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    }
                }
                else
                {
                    float fRatio = m_fDTime / fTotalTime;
                    fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuint, fRatio, 0f, 1f, 1f, 0f, 0.5f);
                    // Example: with min 1082, max 100 and an eased ratio of 0.25, offset = 1082 +
                    // (100 - 1082) * 0.25 = 836.5.
                    float fOffset = m_owner.m_fMinOffset + (m_owner.m_fMaxOffset - m_owner.m_fMinOffset) * fRatio;

                    m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, fOffset);
                }
            }
        }

        /// <summary>
        /// Messages that arrive during the opening animation, including control changes and back
        /// presses, are ignored.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {
            
        }
    }

    /// <summary>
    /// The only state that changes settings; it stays current until back or reset is requested.
    /// </summary>
    public class StateNormal : IFsmState<OptionPopup>
    {
        public StateNormal()
        {

        }

        /// <summary>
        /// Shows the background art choices and hides m_postMask, which is shown during the opening
        /// and closing animations.
        /// </summary>
        public override void Enter(GameMsg msg)
        {
            m_owner.m_groupBackgroundArts.SetActive(true);
            m_owner.m_postMask.gameObject.SetActive(false);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                // Slider changes set their ratio without the click sound that the toggle cases
                // play.
                case MsgID.GameMsg_BGMRatioChanged:
                    GameOption.GetInstance().backgroundSoundRatio = msg.m_fParam[0];
                    break;

                case MsgID.GameMsg_EFMRatioChanged:
                    GameOption.GetInstance().effectSoundRatio = msg.m_fParam[0];
                    break;

                case MsgID.GameMsg_BrightnessRatioChanged:
                    GameOption.GetInstance().tileShadowRatio = msg.m_fParam[0];
                    break;

                case MsgID.GameMsg_UseDefaultTileHighlightChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().useDefaultHighlight = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_UseTileMatchAnimationChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().useMatchAnimation = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_UseAutoZoomInChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().useAutoZoomIn = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_UseAutoReshuffleChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().useAutoReshuffle = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_ShowGageChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().showGage = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_ShowPairChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().showPair = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_ShowTimeChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().showTime = msg.m_bParam[0];
                    break;

                case MsgID.GameMsg_LanguageChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().languageType = (LanguageType)msg.m_nParam[0];
                    break;

                // Background art is forwarded to the form behind at once, while tile art and the
                // show flags are only forwarded by StateClose, and only if they differ from the
                // values seen at Start.
                case MsgID.GameMsg_BackgroundArtChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().backgroundIndex = msg.m_nParam[0];
                    FormManager.GetInstance().SendMessageToBehindForm(m_owner, msg);
                    break;

                case MsgID.GameMsg_TileArtChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    GameOption.GetInstance().tileIndex = msg.m_nParam[0];
                    break;

                // The back key and the back button take the same path.
                case MsgID.System_OnKeyBack:
                case MsgID.GameMsg_BtnMsgBack:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                // No sound here, since OnClickGameReset has already played one before posting this
                // message.
                case MsgID.GameMsg_BtnResetGame:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateReset);
                    break;
            }
        }
    }

    /// <summary>
    /// Reset flow: fades this popup out over 0.5 s, waits in step 1 until the alert answers, then
    /// fades back in over 0.5 s and returns to StateNormal.
    /// </summary>
    public class StateReset : IFsmState<OptionPopup>
    {
        int m_nStep = 0;
        float m_fDTime = 0;

        public StateReset()
        {

        }

        public override void Enter(GameMsg msg)
        {
            m_nStep = 0;
            m_fDTime = 0;

            // Creates a new copy of the reset alert prefab and hands it to FormManager; the answer
            // comes back here as GameMsg_ResetGame or GameMsg_CancelResetGame.
            FormManager.GetInstance().PushFormBack(Instantiate(ResourceManager.GetInstance().m_resetAlertPopup));
        }

        public override void Update(float fDTime)
        {
            // Step 1 has no branch, so alpha stays at 0 until HandleMessage sets step 2.
            if (m_nStep == 0)
            {
                //fadeout
                m_fDTime += fDTime;
                float fTotalTime = 0.5f;
                if (m_fDTime >= fTotalTime)
                {
                    // Zeroing m_fDTime here lets the step 2 fade-in start counting from zero.
                    m_owner.m_canvasGroup.alpha = 0;
                    m_fDTime = 0;
                    m_nStep += 1;
                }
                else
                {
                    float fRatio = m_fDTime / fTotalTime;
                    fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRatio);
                    m_owner.m_canvasGroup.alpha = 1 - fRatio;
                }
            }
            else if (m_nStep == 2)
            {
                //fadein
                m_fDTime += fDTime;
                float fTotalTime = 0.5f;
                if (m_fDTime >= fTotalTime)
                {
                    m_owner.m_canvasGroup.alpha = 1;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                }
                else
                {
                    float fRatio = m_fDTime / fTotalTime;
                    fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuad, fRatio);
                    m_owner.m_canvasGroup.alpha = fRatio;
                }
            }
        }

        /// <summary>
        /// Either answer ends the wait; only ResetGame clears the stored scores before the fade
        /// back in.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_ResetGame:
                    PlayerInfo.GetInstance().ResetAllScoreData();
                    m_nStep = 2;
                    break;

                case MsgID.GameMsg_CancelResetGame:
                    m_nStep = 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Closing animation: the panel slides back to m_fMinOffset over 0.3 s while alpha fades out
    /// after a 0.03 s delay, and the form is popped once both are done.
    /// </summary>
    public class StateClose : IFsmState<OptionPopup>
    {
        const float AnimationTime = 0.3f;
        const float FadeAnimationDelay = 0.03f;
        /// <summary>
        /// 0.27 s, so the delayed fade ends at the same 0.3 s mark as the slide.
        /// </summary>
        const float FadeAnimationTime = AnimationTime - FadeAnimationDelay;
        float m_fDTime = 0;
        float m_fFadeDTime = 0;
        bool m_bAnimationCompleted = false;
        bool m_bFadeOutCompleted = false;

        public StateClose()
        {
        }

        /// <summary>
        /// Before animating, tells the form behind about each of tile art, gage, pair and time
        /// whose value changed since Start. Only the tile message carries the new value; the other
        /// three carry no parameter.
        /// </summary>
        public override void Enter(GameMsg msg)
        {
            m_fDTime = 0;
            m_fFadeDTime = 0;
            m_bFadeOutCompleted = false;
            m_bAnimationCompleted = false;

            m_owner.m_postMask.gameObject.SetActive(true);
            // The slide starts from the fully open position, the value StateOpen finishes on.
            m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, m_owner.m_fMaxOffset);

            if (m_owner.m_nPrevTileIndex != GameOption.GetInstance().tileIndex)
            {
                FormManager.GetInstance().SendMessageToBehindForm(m_owner, GameMsg.Create(MsgID.GameMsg_TileArtChanged).SetIntParam(GameOption.GetInstance().tileIndex));
            }

            if(m_owner.m_bPrevShowGage != GameOption.GetInstance().showGage)
            {
                FormManager.GetInstance().SendMessageToBehindForm(m_owner, GameMsg.Create(MsgID.GameMsg_ShowGageChanged));
            }

            if (m_owner.m_bPrevShowPair != GameOption.GetInstance().showPair)
            {
                FormManager.GetInstance().SendMessageToBehindForm(m_owner, GameMsg.Create(MsgID.GameMsg_ShowPairChanged));
            }

            if (m_owner.m_bPrevShowTime != GameOption.GetInstance().showTime)
            {
                FormManager.GetInstance().SendMessageToBehindForm(m_owner, GameMsg.Create(MsgID.GameMsg_ShowTimeChanged));
            }
        }

        public override void Update(float fDTime)
        {
            if (m_bFadeOutCompleted == false)
            {
                //fadeout
                m_fFadeDTime += fDTime;
                // Example: at m_fFadeDTime 0.165 the fade has run 0.135 s, a ratio of 0.5 before
                // easing.
                if (m_fFadeDTime >= FadeAnimationDelay)
                {
                    float fFadeTime = m_fFadeDTime - FadeAnimationDelay;
                    if(fFadeTime >= FadeAnimationTime)
                    {
                        m_owner.m_canvasGroup.alpha = 0;
                        m_bFadeOutCompleted = true;
                        CheckCloseCompleted();
                    }
                    else
                    {
                        float fRatio = fFadeTime / FadeAnimationTime;
                        fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuad, fRatio);
                        m_owner.m_canvasGroup.alpha = 1 - fRatio;
                    }
                }
            }

            if (m_bAnimationCompleted == false)
            {
                m_fDTime += fDTime;
                // Here the ratio is eased directly with no delay, so it reaches 1 at 0.3 s.
                float fRatio = m_fDTime / AnimationTime;
                if (fRatio >= 1)
                {
                    m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, m_owner.m_fMinOffset);
                    m_bAnimationCompleted = true;
                    CheckCloseCompleted();
                }
                else
                {
                    fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuint, fRatio);
                    // Moves from max toward min: a ratio of 0 keeps m_fMaxOffset and a ratio of 1
                    // gives m_fMinOffset.
                    float fOffset = m_owner.m_fMaxOffset + (m_owner.m_fMinOffset - m_owner.m_fMaxOffset) * fRatio;

                    m_owner.m_mainGroupRT.offsetMin = new Vector2(m_owner.m_mainGroupRT.offsetMin.x, fOffset);
                }
            }
        }

        /// <summary>
        /// Input during the closing animation is ignored.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {

        }

        /// <summary>
        /// Called from each completion branch. Once both flags are set neither branch runs again,
        /// so the form is popped only once per close.
        /// </summary>
        void CheckCloseCompleted()
        {
            if(m_bFadeOutCompleted && m_bAnimationCompleted)
            {
                FormManager.GetInstance().PopFormByObject(m_owner);
            }
        }
    }
}

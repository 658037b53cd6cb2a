/*
 * Shows the end-of-level result popup and plays its staged entrance. SetResultData stores the
 * board, works out whether the clear beats an existing record, and pushes StateOpen onto a
 * per-popup Fsm. StateOpen slides and fades the background in, then starts iTween animations for
 * the stars, score, status, emotion and buttons, and waits for them before switching to
 * StateNormal. StateNormal turns button and back-key messages into a return message and hands over
 * to StateClose. It may also push StateReview, which dims this popup while a ReviewPopup is shown
 * and restores it afterwards. StateClose fades out, then removes the form through FormManager with
 * the stored return message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResultPopup : MonoBehaviour, IBaseForm
{
    /// <summary>
    /// Entry is picked by star count plus one when the gauge ratio is at least 0.9, so the list
    /// needs an entry for the highest index that can occur; for example, 3 stars with a 0.95 ratio
    /// needs index 4.
    /// </summary>
    public List<TextMeshProUGUI> m_lstEmotion = new List<TextMeshProUGUI>();
    TextMeshProUGUI m_currentEmotion;

    public Image m_imgBG;
    public GameObject m_groupStar;
    /// <summary>
    /// Only the first starCount entries are animated; the rest stay inactive after Enter.
    /// </summary>
    public Image[] m_imgStars = new Image[3];
    public Image m_imgScore;
    public GameObject m_groupStatus;
    public GameObject m_groupButtons;

    public Text m_txtTime;
    public Text m_txtShuffle;
    public Text m_txtHint;
    public Text m_txtUndo;
    public Text m_txtScore;
    public Image m_imgNewRecord;

    public class StateOpen : IFsmState<ResultPopup>
    {
        /// <summary>
        /// All timing constants are in seconds.
        /// </summary>
        static float BGAppearTime = 1.0f;
        static float ScoreAnimationTime = 1.0f;
        static float StarAnimationTime = 0.8f;
        static float StarAnimationInterval = 0.4f;

        /// <summary>
        /// Step 0 slides the background in and then starts the other animations; step 1 waits for
        /// them before moving to StateNormal.
        /// </summary>
        int m_nStep = 0;
        /// <summary>
        /// Counts up toward BGAppearTime in step 0, then is reloaded with the remaining wait and
        /// counts down in step 1.
        /// </summary>
        float m_fAnimationTime = 0;

        bool m_bBGAppearCompleted = false;
        Vector4 m_vOriginBGColor = new Vector4();

        Vector3 m_vBGOriginPosition = new Vector3();
        Vector3 m_vBGHidePosition = new Vector3();

        public override void Enter(GameMsg msg)
        {
            #region 배경 등장준비
            // The original color is kept so the fade can end on exactly that color, alpha
            // included.
            m_vOriginBGColor = m_owner.m_imgBG.color;
            m_owner.m_imgBG.color = new Vector4(m_vOriginBGColor[0], m_vOriginBGColor[1], m_vOriginBGColor[2], 0);
            m_vBGHidePosition = m_vBGOriginPosition = m_owner.m_imgBG.transform.localPosition;
            // The start position keeps the original x and z and sets y to minus screenHalfHeight
            // minus half the image's rect height.
            m_vBGHidePosition.y = -ScreenInfo.GetInstance().screenHalfHeight - m_owner.m_imgBG.GetComponent<RectTransform>().rect.height/2f;
            #endregion
            
            // The state object is reused, so every Enter resets the step, timer and completion
            // flag.
            m_nStep = 0;

            m_fAnimationTime = 0;

            m_bBGAppearCompleted = false;
            for (int i = 0; i < 3; i++)
                m_owner.m_imgStars[i].gameObject.SetActive(false);

            // 별 갯수에 따른 감정표현 표시
            int nEmotionIndex = 0;
            // Example: 2 stars and a gageRatio of 0.95 give index 2 + 1 = 3.
            nEmotionIndex += m_owner.m_boardData.starCount;
            if (m_owner.m_boardData.gageRatio >= 0.9f)
                nEmotionIndex += 1;
            m_owner.m_currentEmotion = m_owner.m_lstEmotion[nEmotionIndex];

            // NewRecord
            m_owner.m_imgNewRecord.gameObject.SetActive(false);

            // 각종 UI표시 데이터 입력
            m_owner.m_txtScore.text = m_owner.m_boardData.currentScore.ToString();
            m_owner.m_txtHint.text = m_owner.m_boardData.hintCount.ToString();
            m_owner.m_txtShuffle.text = m_owner.m_boardData.shuffleCount.ToString();
            m_owner.m_txtUndo.text = m_owner.m_boardData.undoCount.ToString();
            // clearTime is cut to whole seconds before it is formatted.
            m_owner.m_txtTime.text = GameUtil.TimeToString((int)m_owner.m_boardData.clearTime);

            // 연출에 관련된 GameObject 비활성화
            m_owner.m_groupStar.gameObject.SetActive(false);
            // These stay hidden while the background moves and are all turned on together when
            // step 0 finishes.
            m_owner.m_currentEmotion.gameObject.SetActive(false);
            m_owner.m_imgScore.gameObject.SetActive(false);
            m_owner.m_groupStatus.gameObject.SetActive(false);
            m_owner.m_groupButtons.gameObject.SetActive(false);
        }

        public override void Update(float fDTime)
        {
            // 패널 등장
            if (m_nStep == 0)
            {
                // Completion is noticed on the Update after the background snaps into place, so
                // the rest starts one frame later.
                if (m_bBGAppearCompleted)
                {
                    m_fAnimationTime = 0;
                    m_nStep++;

                    m_owner.m_groupStar.gameObject.SetActive(true);            
                    m_owner.m_currentEmotion.gameObject.SetActive(true);
                    m_owner.m_imgScore.gameObject.SetActive(true);
                    m_owner.m_groupStatus.gameObject.SetActive(true);
                    m_owner.m_groupButtons.gameObject.SetActive(true);

                    #region 별 효과
                    // 별 애니메이션 표시
                    float fStarAnimationDelay = 0;
                    // Each star after the first adds StarAnimationInterval to the delay: with 3
                    // stars the delays are 0, 0.4 and 0.8.
                    for (int i = 0; i < 3; i++)
                    {
                        // 이 보드에서 받은 별 갯수까지만 출력
                        if (i >= m_owner.m_boardData.starCount)
                            continue;

                        if(i>0)
                            fStarAnimationDelay += StarAnimationInterval;

                        GameObject goStar = m_owner.m_imgStars[i].gameObject;
                        goStar.SetActive(true);

                        iTween.ScaleFrom(goStar,
                            iTween.Hash("scale", new Vector3(5, 5, 5),
                            "easeType", "easeInQuint",
                            "time", StarAnimationTime,
                            "islocal", true,
                            "delay", fStarAnimationDelay));

                        iTween.FadeFrom(goStar,
                            iTween.Hash("a", 0,
                            "easeType", "easeInQuint",
                            "time", StarAnimationTime,
                            "delay", fStarAnimationDelay));

                        // A firework is created for each shown star, parented to the popup and
                        // placed at the star's world position converted into the popup's local
                        // space.
                        ParticleSystem ptc = GameObject.Instantiate<ParticleSystem>(ResourceManager.GetInstance().m_ptcResultFireWork);
                        GameUtil.TransformSetParent(m_owner.transform, ptc.transform);
                        ptc.transform.localPosition = m_owner.transform.worldToLocalMatrix.MultiplyPoint(m_owner.m_imgStars[i].transform.position);
                        ParticleSystem.MainModule main = ptc.main;
                        // The particle start delay equals the star's delay plus its animation
                        // time, so each firework starts when its star's animation ends.
                        main.startDelay = fStarAnimationDelay + StarAnimationTime;
                    }
                    #endregion

                    // This is the time at which the last star finishes, for example 0.8 + 0.8 =
                    // 1.6 with three stars. With no stars it is 0, so the emotion animation is
                    // skipped and the buttons fade in at once.
                    float fTotalAnimationTime =  m_owner.m_boardData.starCount>0 ? fStarAnimationDelay + StarAnimationTime : 0;


                    #region 점수 에니메이션 표시
                    iTween.FadeFrom(m_owner.m_imgScore.gameObject,
                        iTween.Hash("a", 0,
                        "easeType", "easeOutQuint",
                        "time", 1.5f));
                    #endregion

                    #region Status 애니메이션 표시
                    iTween.FadeFrom(m_owner.m_groupStatus.gameObject,
                            iTween.Hash("a", 0,
                            "easeType", "easeOutQuint",
                            "time", 1.5f));
                    #endregion

                    #region New Record 에니메이션 표시
                    if (m_owner.m_bNewRecord)
                    {
                        m_owner.m_imgNewRecord.gameObject.SetActive(true);

                        iTween.FadeFrom(m_owner.m_imgNewRecord.gameObject,
                            iTween.Hash("a", 0,
                            "easeType", "easeOutQuint",
                            "time", 0.5f,
                            "delay", 0.5f));

                        iTween.ScaleFrom(m_owner.m_imgNewRecord.gameObject,
                            iTween.Hash("scale", new Vector3(2, 2, 2),
                            "easeType", "easeOutBounce",
                            "time", 0.5f,
                            "delay", 0.5f));
                    }
                    #endregion

                    #region Emotion 에니메이션 표시
                    if (fTotalAnimationTime>0)
                    {
                        // The delay is the star total multiplied by StarAnimationTime: 1.6 × 0.8 =
                        // 1.28 with three stars, or 0.8 × 0.8 = 0.64 with one.
                        float fEmotionDelay = fTotalAnimationTime * StarAnimationTime;
                        iTween.ScaleFrom(m_owner.m_currentEmotion.gameObject,
                            iTween.Hash("scale", new Vector3(2, 2, 2),
                            "easeType", "easeOutBounce",
                            "time", ScoreAnimationTime,
                            "islocal", true,
                            "delay", fEmotionDelay));
                        iTween.FadeFrom(m_owner.m_currentEmotion.gameObject,
                            iTween.Hash("a", 0,
                            "easeType", "easeInQuint",
                            "time", ScoreAnimationTime,
                            "delay", fEmotionDelay));

                        // Half a second is added so the buttons fade in after the emotion has
                        // begun: 1.6 becomes 2.1 with three stars.
                        fTotalAnimationTime = fTotalAnimationTime + 0.5f;
                    }
                    #endregion

                    #region 버튼군 표시
                    iTween.FadeFrom(m_owner.m_groupButtons.gameObject,
                                    iTween.Hash("a", 0,
                                    "easeType", "easeInQuint",
                                    "time", 0.5f,
                                    "delay", fTotalAnimationTime));

                    #endregion

                    // This is the wait before StateNormal: with three stars, 2.1 + 1.0 = 3.1
                    // seconds; with none, 1.0.
                    m_fAnimationTime = fTotalAnimationTime + ScoreAnimationTime;
                }
                else
                {
                    m_fAnimationTime += fDTime;
                    // When time runs out the stored color and position are applied directly, so
                    // the background ends exactly in place whatever the frame timing was.
                    if (m_fAnimationTime >= BGAppearTime)
                    {
                        m_owner.m_imgBG.color = m_vOriginBGColor;
                        m_owner.m_imgBG.transform.localPosition = m_vBGOriginPosition;
                        m_bBGAppearCompleted = true;
                    }
                    else
                    {
                        float fRatio = m_fAnimationTime / BGAppearTime;
                        // The linear ratio 0..1 is eased with EaseInQuint, and the result drives
                        // both the alpha and the position lerp from the hide position to the
                        // original position.
                        fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuint, fRatio, 0, 1, 1, 0.5f, 0.5f);
                        m_owner.m_imgBG.color = new Vector4(m_vOriginBGColor.x, m_vOriginBGColor.y, m_vOriginBGColor.z, m_vOriginBGColor.w*fRatio);
                        m_owner.m_imgBG.transform.localPosition = m_vBGHidePosition + ((m_vBGOriginPosition - m_vBGHidePosition) * fRatio);
                    }
                }
            }
            // 가볍게 지나갈 시간
            else if (m_nStep == 1)
            {
                // Once the wait reaches zero the state is replaced by StateNormal, which also
                // makes the buttons respond.
                m_fAnimationTime -= fDTime;
                if (m_fAnimationTime <= 0)
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
            }
        }
        /// <summary>
        /// Left empty, so button clicks and the back key do nothing while the entrance plays.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {

        }
    }

    public class StateNormal : IFsmState<ResultPopup>
    {
        public override void Enter(GameMsg msg)
        {
            // Offers a review only when the user has not yet reached the review page, has cleared
            // more than one level, and Random.Range(0, 3) returns 0. The integer upper bound is
            // exclusive, so the chance is one in three.
            if (!SocialManager.GetInstance().userConnectReviewPage &&
                PlayerInfo.GetInstance().GetTotalClearLevelCount() > 1 &&
                Random.Range(0, 3) == 0)
            {
                // PushState leaves StateNormal underneath, so StateReview's PopState comes back
                // here.
                m_owner.m_fsm.PushState(m_owner.m_stateReview);
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.System_OnKeyBack:
                    // The back key gives the same result as the next-game button.
                    m_owner.m_retMsg = MsgID.GameMsg_NextGame;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                case MsgID.GameMsg_RestartGame:
                case MsgID.GameMsg_NextGame:
                case MsgID.GameMsg_ShowLevelPopup:
                    // The pressed button's message id becomes the value handed to FormManager when
                    // the popup closes.
                    m_owner.m_retMsg = msg.m_id;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
                default:
                    break;
            }
        }
    }

    public class StateReview : IFsmState<ResultPopup>
    {
        /// <summary>
        /// Step 0 fades this popup out, step 1 waits for the foreground message, and step 2 fades
        /// it back in.
        /// </summary>
        int m_nStep = 0;
        /// <summary>
        /// Time spent in the current fade, in seconds.
        /// </summary>
        float m_fDTime = 0;

        public override void Enter(GameMsg msg)
        {
            m_nStep = 0;
            m_fDTime = 0;
            FormManager.GetInstance().PushFormBack(Instantiate<ReviewPopup>(ResourceManager.GetInstance().m_reviewPopup));
        }

        public override void Update(float fDTime)
        {
            switch(m_nStep)
            {
                case 0:
                    {
                        m_fDTime += fDTime;
                        if(m_fDTime >= 0.5f)
                        {
                            // At the end of the fade the alpha is set to exactly 0 and the timer
                            // is reset for step 2.
                            m_owner.m_canvasGroup.alpha = 0.0f;
                            m_fDTime = 0.0f;
                            m_nStep++;
                        }
                        else
                        {
                            float fRatio = m_fDTime / 0.5f;
                            fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRatio, 0, 1.0f, 1.0f, 0.5f, 0.5f);
                            // EaseOutQuad over 0.5 s; alpha is 1 minus the eased ratio.
                            m_owner.m_canvasGroup.alpha = 1.0f - fRatio;
                        }
                    }
                    break;
                // Step 1 has no case here; only the GameMsg_FormEnterForeground message moves it
                // on to step 2.
                case 2:
                    {
                        m_fDTime += fDTime;
                        if (m_fDTime >= 0.5f)
                        {
                            m_owner.m_canvasGroup.alpha = 1.0f;
                            // The alpha is restored to full before PopState returns control to
                            // StateNormal.
                            m_owner.m_fsm.PopState();
                        }
                        else
                        {
                            float fRatio = m_fDTime / 0.5f;
                            fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuad, fRatio, 0, 1.0f, 1.0f, 0.5f, 0.5f);
                            m_owner.m_canvasGroup.alpha = fRatio;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_FormEnterForeground:
                    // If this message arrives during step 0, step 2 carries on from the time
                    // already counted instead of starting from zero.
                    m_nStep = 2;
                    break;
                default:
                    break;
            }
        }
    }


    public class StateClose : IFsmState<ResultPopup>
    {
        public override void Enter(GameMsg msg)
        {
            // When the fade ends, iTween calls HandleMessage on the popup's GameObject with
            // SceneAnimationCompleted. The popup passes that into the Fsm, where this state
            // handles it.
            iTween.FadeTo(m_owner.gameObject, 
                            iTween.Hash("alpha", 0, 
                            "time", 0.5f, 
                            "easeType", "easeOutQuad", 
                            "oncompletetarget", m_owner.gameObject,
                            "oncomplete", "HandleMessage",
                            "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }
        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:                                        
                    // The form is removed only after the fade, and m_retMsg goes along as the
                    // result.
                    FormManager.GetInstance().PopFormByObject(m_owner, m_owner.m_retMsg);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Each popup has one Fsm and one instance of each state; states are reused through PushState,
    /// PopState and PopAndPushState.
    /// </summary>
    private Fsm<ResultPopup> m_fsm;
    private IFsmState<ResultPopup> m_stateOpen = new StateOpen();
    private IFsmState<ResultPopup> m_stateNormal = new StateNormal();
    private IFsmState<ResultPopup> m_stateClose = new StateClose();
    private IFsmState<ResultPopup> m_stateReview = new StateReview();

    /// <summary>
    /// Set by StateNormal before closing; Start sets it to None.
    /// </summary>
    private MsgID m_retMsg;
    private BoardData m_boardData;
    private bool m_bNewRecord;

    public CanvasGroup m_canvasGroup;

    /// <summary>
    /// The Fsm is created at construction, so it exists before SetResultData pushes StateOpen.
    /// </summary>
    private ResultPopup()
    {
        m_fsm = new Fsm<ResultPopup>(this);
    }

    // Start is called before the first frame update
    void Start()
    {
        m_retMsg = MsgID.None;
        // The bar ad shown here is hidden again in ClearResources.
        AdManager.GetInstance().ShowBarAD();
    }

    /// <summary>
    /// The existing score is looked up before AddScoreData stores the new one. So a new record
    /// means an earlier score existed and AddScoreData returned true; a first clear never shows it.
    /// </summary>
    public void SetResultData(BoardData boardData)
    {
        // Check beforehand to see if the existing score is empty or not.
        bool bPreviousDataExist = PlayerInfo.GetInstance().GetScoreData(boardData.categoryIndex, boardData.levelIndex) != null;

        m_boardData = boardData;
        bool bReplace = PlayerInfo.GetInstance().AddScoreData(boardData.categoryIndex, new ScoreData(boardData));
        m_bNewRecord = bPreviousDataExist && bReplace;

        // m_boardData has to be assigned before this push, because StateOpen.Enter reads it.
        m_fsm.PushState(m_stateOpen);
    }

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
        // 광고 숨기기
        AdManager.GetInstance().HideBarAD();
    }

    /// <summary>
    /// Each button plays the click sound and sends its message into the Fsm; only StateNormal acts
    /// on these messages.
    /// </summary>
    public void OnClickRestartGame()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_RestartGame));
    }

    public void OnClickNextGame()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_NextGame));
    }

    public void OnClickLayout()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShowLevelPopup));
    }
}

/*
 * Fades the level list's filter controls in and out through a CanvasGroup's alpha and forwards
 * their button presses, driven by a small state machine. Ready waits for the open message, and
 * Open fades in over 0.3 s. Normal forwards filter clicks to FormManager until the close message,
 * and Close fades out over 0.3 s before returning to Ready. States are always replaced, never
 * stacked, and the end of each fade is reported to FormManager with the same completion message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelListController : MonoBehaviour, IUpdateAble, IMsgAble
{
    private Fsm<LevelListController> m_fsm;
    public CanvasGroup m_canvasGroup;
    private LevelListController()
    {
        m_fsm = new Fsm<LevelListController>(this);
    }

    private IFsmState<LevelListController> m_stateReady = new StateReady();
    private IFsmState<LevelListController> m_stateOpen = new StateOpen();
    private IFsmState<LevelListController> m_stateNormal = new StateNormal();
    private IFsmState<LevelListController> m_stateClose = new StateClose();

    public class StateReady : IFsmState<LevelListController>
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
                        // Replaced rather than pushed, so the stack never holds more than one
                        // state.
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateOpen);
                    }
                    break;
            }
        }
    }
    public class StateOpen : IFsmState<LevelListController>
    {
        private const float AnimationTime = 0.3f;
        private float m_fFadeInDTime;

        public override void Enter(GameMsg msg)
        {
            m_fFadeInDTime = 0.0f;
        }
        public override void Update(float fDTime)
        {
            m_fFadeInDTime += fDTime;
            // Alpha is set to exactly 1 at the end because the last eased frame may stop short;
            // messages are ignored while fading.
            if (m_fFadeInDTime >= AnimationTime)
            {
                m_owner.m_canvasGroup.alpha = 1.0f;
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListControllerAnimationCompleted));
            }
            else
            {
                // Elapsed time over duration, e.g. 0.15 s in gives 0.5 before EaseOutQuint.
                float fRatio = m_fFadeInDTime / AnimationTime;
                fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuint, fRatio
                    , 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
                m_owner.m_canvasGroup.alpha = fRatio;
            }
        }
        public override void HandleMessage(GameMsg msg)
        {

        }
    }
    public class StateNormal : IFsmState<LevelListController>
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
                // Filter and stage buttons are forwarded only in Normal, so presses during a fade
                // are dropped.
                case MsgID.GameMsg_LevelListShowStageClicked:
                case MsgID.GameMsg_LevelListShowAllClicked:
                case MsgID.GameMsg_LevelListShowPlayedClicked:
                case MsgID.GameMsg_LevelListShowUnPlayedClicked:
                {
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
    public class StateClose : IFsmState<LevelListController>
    {
        private const float AnimationTime = 0.3f;
        private float m_fFadeOutDTime;

        public override void Enter(GameMsg msg)
        {
            m_fFadeOutDTime = 0.0f;
        }
        public override void Update(float fDTime)
        {
            m_fFadeOutDTime += fDTime;
            if (m_fFadeOutDTime >= AnimationTime)
            {
                // Same completion message as the fade-in, so the receiver cannot tell the two
                // apart from the message alone.
                m_owner.m_canvasGroup.alpha = 0.0f;
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateReady);
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListControllerAnimationCompleted));
            }
            else
            {
                float fRatio = m_fFadeOutDTime / AnimationTime;
                fRatio = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInQuint, fRatio
                    , 0.0f, 1.0f, 1.0f, 0.5f, 0.5f);
                // The eased progress is inverted, taking alpha from 1 down to 0.
                m_owner.m_canvasGroup.alpha = 1.0f - fRatio;
            }
        }
        public override void HandleMessage(GameMsg msg)
        {

        }
    }

    private void Awake()
    {
    }

    void Start()
    {
        // Pushes Ready unless a message has already done so.
        SetDefaultState();
    }

    private void SetDefaultState()
    {
        if (m_fsm.topState == null)
        {
            m_fsm.PushState(m_stateReady);
        }
    }

    public void GameUpdate(float fDTime)
    {
        m_fsm.Update(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        // Ensures a state exists even if a message arrives before Start.
        SetDefaultState();
        m_fsm.HandleMessage(msg);
    }

    public void OnClickStage()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListShowStageClicked));
    }

    public void OnClickAll(Toggle control)
    {
        // A toggle reports turning off as well as on; reacting only when isOn sends one message
        // per selection.
        if (control.isOn)
        {
            SoundManager.GetInstance().PlaySound(SoundIndex.Button);
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListShowAllClicked));
        }
    }

    public void OnClickPlayed(Toggle control)
    {
        if (control.isOn)
        {
            SoundManager.GetInstance().PlaySound(SoundIndex.Button);
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListShowPlayedClicked));
        }
    }

    public void OnClickUnPlayed(Toggle control)
    {
        if (control.isOn)
        {
            SoundManager.GetInstance().PlaySound(SoundIndex.Button);
            m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_LevelListShowUnPlayedClicked));
        }
    }
}

/*
 * Shows a pause menu whose three states fade it in, wait for a choice, and fade it out before
 * removing it. iTween runs both fades and on completion calls HandleMessage on this object with
 * GameMsg_SceneAnimationCompleted, so each post-fade state change arrives through the same path as
 * button presses. The chosen action is kept in m_retMsg and passed to FormManager when the form is
 * popped; MsgID.None stands for resume or the back key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PausePopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble
{
    private Fsm<PausePopup> m_fsm;
    private IFsmState<PausePopup> m_stateOpen = new StateOpen();
    private IFsmState<PausePopup> m_stateNormal = new StateNormal();
    private IFsmState<PausePopup> m_stateClose = new StateClose();

    /// <summary>
    /// The choice handed back on pop; it stays MsgID.None for resume and the back key.
    /// </summary>
    MsgID m_retMsg;

    private PausePopup()
    {
        m_fsm = new Fsm<PausePopup>(this);
    }

    void Start () 
    {
        // Moves every direct child up by 34 units in local space before the fade starts.
        for(int nChild = 0; nChild < transform.childCount; ++nChild)
        {
            Vector3 vPosition = transform.GetChild(nChild).transform.localPosition;
            vPosition.y += 34;
            transform.GetChild(nChild).transform.localPosition = vPosition;
        }

        m_retMsg = MsgID.None;
        m_fsm.PushState(m_stateOpen);
        // Hidden again in ClearResources.
        AdManager.GetInstance().ShowBarAD();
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
        AdManager.GetInstance().HideBarAD();
    }

    public void OnClickResume()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ResumeGame));
    }

    public void OnClickRestart()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartNewGame));
    }

    public void OnClickLayout()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShowLevelPopup));
    }

    public void OnClickMainMenu()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_GotoMainMenu));
    }
    
    public class StateOpen : IFsmState<PausePopup>
    {
        public StateOpen()
        {

        }

        public override void Enter(GameMsg msg)
        {
            // FadeFrom starts the object at alpha 0 and fades it to its current alpha over 0.5 s.
            iTween.FadeFrom(m_owner.gameObject, iTween.Hash("alpha", 0,
                                                            "time", 0.5f,
                                                            "easeType", iTween.EaseType.easeOutQuad,
                                                            "oncompletetarget", m_owner.gameObject,
                                                            "oncomplete", "HandleMessage",
                                                            "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        /// <summary>
        /// Other messages, button presses included, are ignored until the fade finishes.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    break;
            }
        }
    }
    
    public class StateNormal : IFsmState<PausePopup>
    {
        public StateNormal()
        {

        }

        public override void Enter(GameMsg msg)
        {

        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_ResumeGame:
                case MsgID.System_OnKeyBack:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                // These three choices are recorded so they can be acted on after this popup is
                // gone.
                case MsgID.GameMsg_ShowLevelPopup:
                case MsgID.GameMsg_StartNewGame:
                case MsgID.GameMsg_GotoMainMenu:
                    m_owner.m_retMsg = msg.m_id;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
            }
        }
    }

    public class StateClose : IFsmState<PausePopup>
    {
        public StateClose()
        {

        }

        public override void Enter(GameMsg msg)
        {
            // The oncomplete target is this GameObject's HandleMessage, so completion re-enters
            // through the popup's own HandleMessage into this state.
            iTween.FadeTo(m_owner.gameObject, iTween.Hash("alpha", 0,
                                                            "time", 0.5f,
                                                            "easeType", iTween.EaseType.easeOutQuad,
                                                            "oncompletetarget", m_owner.gameObject,
                                                            "oncomplete", "HandleMessage",
                                                            "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));

        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // Passes the recorded choice to FormManager together with the removal.
                    FormManager.GetInstance().PopFormByObject(m_owner, m_owner.m_retMsg);
                    break;
            }
        }
    }
}

/*
 * Asks the player to confirm a reset and reports the answer to the form behind it. It fades in
 * with iTween, waits for a choice in StateNormal, then fades out; iTween's completion call comes
 * back through HandleMessage as GameMsg_SceneAnimationCompleted. The answer, GameMsg_ResetGame or
 * GameMsg_CancelResetGame, is sent to the form behind at the start of the fade-out, not after it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResetAlertPopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble
{
    private Fsm<ResetAlertPopup> m_fsm;
    private IFsmState<ResetAlertPopup> m_stateOpen = new StateOpen();
    private IFsmState<ResetAlertPopup> m_stateNormal = new StateNormal();
    private IFsmState<ResetAlertPopup> m_stateClose = new StateClose();

    /// <summary>
    /// StateNormal sets this before every move to StateClose, so StateClose always sends one of the
    /// two answers.
    /// </summary>
    MsgID m_retMsg;

    private ResetAlertPopup()
    {
        m_fsm = new Fsm<ResetAlertPopup>(this);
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
	}

    public void GameUpdate(float fDTime)
    {
        m_fsm.Update(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        m_fsm.HandleMessage(msg);
    }

    /// <summary>
    /// Nothing to release; this popup shows no ad.
    /// </summary>
    public void ClearResources()
    {
    }

    public void OnClickReset()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ResetGame));
    }

    public void OnClickCancel()
    {
        SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        // Cancel reuses the back message, so the cancel button and the back key take the same
        // path.
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_BtnMsgBack));
    }
    
    public class StateOpen : IFsmState<ResetAlertPopup>
    {
        public StateOpen()
        {

        }

        public override void Enter(GameMsg msg)
        {
            iTween.FadeFrom(m_owner.gameObject, iTween.Hash("alpha", 0,
                                                            "time", 0.5f,
                                                            "easeType", iTween.EaseType.easeOutQuad,
                                                            "oncompletetarget", m_owner.gameObject,
                                                            "oncomplete", "HandleMessage",
                                                            "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        /// <summary>
        /// While opening, only the fade's completion message is acted on.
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
    
    public class StateNormal : IFsmState<ResetAlertPopup>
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
                case MsgID.GameMsg_ResetGame:
                    m_owner.m_retMsg = msg.m_id;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;

                case MsgID.System_OnKeyBack:
                case MsgID.GameMsg_BtnMsgBack:
                    // The back key and cancel both report the cancel message rather than their own
                    // id.
                    m_owner.m_retMsg = MsgID.GameMsg_CancelResetGame;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
            }
        }
    }

    public class StateClose : IFsmState<ResetAlertPopup>
    {
        public StateClose()
        {

        }

        public override void Enter(GameMsg msg)
        {
            iTween.FadeTo(m_owner.gameObject, iTween.Hash("alpha", 0,
                                                            "time", 0.5f,
                                                            "easeType", iTween.EaseType.easeOutQuad,
                                                            "oncompletetarget", m_owner.gameObject,
                                                            "oncomplete", "HandleMessage",
                                                            "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));

            // Sent right away, so the form behind can start reacting while this popup is still
            // fading out.
            FormManager.GetInstance().SendMessageToBehindForm(m_owner, GameMsg.Create(m_owner.m_retMsg));
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch(msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // The form is removed only after the fade has finished.
                    FormManager.GetInstance().PopFormByObject(m_owner);
                    break;
            }
        }
    }
}

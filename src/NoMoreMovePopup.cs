/*
 * Offers three ways out when no move is left: restart, shuffle the board or go to the main menu.
 * Start shifts the content, shows a bar ad and enters a fade-in state. Button clicks become
 * GameMsgs that only StateNormal acts on; it records the choice in m_retMsg and switches to
 * StateClose. StateClose fades the popup out and, when iTween reports the fade finished, passes
 * m_retMsg to FormManager.PopFormByObject as the popup's result. ClearResources hides the bar ad
 * shown in Start.
 */
using UnityEngine;

public class NoMoreMovePopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble {

    private NoMoreMovePopup()
    {
        m_fsm = new Fsm<NoMoreMovePopup>(this);
    }

    private Fsm<NoMoreMovePopup> m_fsm;
    /// <summary>
    /// This is the result passed on when the popup is removed. Both paths into StateClose set it
    /// first, so it is never None by the time the form is popped.
    /// </summary>
    private MsgID m_retMsg;
    private IFsmState<NoMoreMovePopup> m_stateOpen = new StateOpen();
    private IFsmState<NoMoreMovePopup> m_stateNormal = new StateNormal();
    private IFsmState<NoMoreMovePopup> m_stateClose = new StateClose();

    // Use this for initialization
    void Start()
    {
		// Only direct children are moved, and their own children follow with them.
		for( int i=0; i<transform.childCount;i++)
		{
			Vector3 vPosition =	transform.GetChild(i).transform.localPosition;			///< 배너광고 때문에 위치 조정
			vPosition.y += 34;
			transform.GetChild(i).transform.localPosition = vPosition;
		}
        m_retMsg = MsgID.None;
		m_fsm.PushState(m_stateOpen);
		AdManager.GetInstance().ShowBarAD ();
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
		// Pairs with ShowBarAD in Start, so the banner goes away with the popup.
		AdManager.GetInstance ().HideBarAD ();
    }

    //< UI 액션들
    public void OnClickRestart()
    {
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        // The click is routed through the Fsm. It has no effect during the fade-in or fade-out,
        // because StateOpen and StateClose react only to the animation message.
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_StartNewGame));
    }
    
    public void OnClickShuffle()
    {
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ShuffleBoard));
    }
    
    public void OnClickGotoMenu()
    {
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_GotoMainMenu));
    }

    //******************************************* FSM의 상태 정의들.
    public class StateOpen : IFsmState<NoMoreMovePopup>
    {
        public override void Enter(GameMsg msg)
        {
            iTween.FadeFrom(m_owner.gameObject, iTween.Hash("alpha", 0f, "time", 0.5f, "easeType", "easeOutQuad", "oncompletetarget", m_owner.gameObject, "oncomplete", "HandleMessage", "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    {
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    }
                    break;
            }
        }
    }

    public class StateNormal : IFsmState<NoMoreMovePopup>
    {
        public override void Enter(GameMsg msg)
        {
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                // The hardware back key counts as choosing shuffle.
                case MsgID.System_OnKeyBack:
                {
                    m_owner.m_retMsg = MsgID.GameMsg_ShuffleBoard;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
                }

                case MsgID.GameMsg_StartNewGame:
                case MsgID.GameMsg_ShuffleBoard:
				case MsgID.GameMsg_GotoMainMenu:
                {
                    // The pressed button's message id itself becomes the result, for example
                    // GameMsg_StartNewGame.
                    m_owner.m_retMsg = msg.m_id;
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
                }
            }
        }
    }

    public class StateClose : IFsmState<NoMoreMovePopup>
    {
        public override void Enter(GameMsg msg)
        {
            iTween.FadeTo(m_owner.gameObject, iTween.Hash("alpha", 0f, "time", 0.5f, "easeType", "easeOutQuad", "oncompletetarget", m_owner.gameObject, "oncomplete", "HandleMessage", "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    {
                        // The fade has ended, so the form is removed and the recorded choice
                        // travels with it.
                        FormManager.GetInstance().PopFormByObject(m_owner, m_owner.m_retMsg);
                    }
                    break;
            }
        }
    }
}

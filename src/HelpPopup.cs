/*
 * Shows a help panel that fades in, waits for a back request, then fades out and removes itself
 * through FormManager. Each step is a state of an Fsm owned by the popup. The iTween fades call
 * back into HandleMessage with GameMsg_SceneAnimationCompleted, and the current state turns that
 * message into the next transition.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HelpPopup : MonoBehaviour, IBaseForm, IMsgAble, IUpdateAble 
{
	private HelpPopup()
	{
		// The Fsm gets this popup as owner. The states use m_owner to reach m_fsm and the sibling
		// state fields.
		m_fsm = new Fsm<HelpPopup>(this);
	}

	private Fsm<HelpPopup> m_fsm;
	private IFsmState<HelpPopup> m_stateOpen = new StateOpen();
	private IFsmState<HelpPopup> m_stateNormal = new StateNormal();
	private IFsmState<HelpPopup> m_stateClose = new StateClose();

	// Use this for initialization
	void Start () 
	{
		m_fsm.PushState (m_stateOpen);
	}

	private void Update()
	{
	}

	public void GameUpdate(float fDTime)
	{
		// Frames drive the Fsm through GameUpdate, not through Unity's Update, which is left
		// empty.
		m_fsm.Update (fDTime);
	}

	public void HandleMessage(GameMsg msg)
	{
		m_fsm.HandleMessage (msg);
	}

	public void ClearResources()
	{

	}

	//< UI 액션들
	public void OnClickBack()
	{
		SoundManager.GetInstance().PlaySound(SoundIndex.Button);
		m_fsm.HandleMessage (GameMsg.Create (MsgID.GameMsg_BtnMsgBack));
	}

	//******************************************* FSM의 상태 정의들.
	public class StateOpen : IFsmState<HelpPopup>
	{
		public override void Enter(GameMsg msg)
		{
			// FadeFrom starts at alpha 0 and returns to the current alpha over 0.5 s. On
			// completion iTween calls this object's HandleMessage with the completion message,
			// which ends the open state.
			iTween.FadeFrom(m_owner.gameObject, iTween.Hash("alpha",0f,"time",0.5f,"easeType","easeOutQuad","oncompletetarget",m_owner.gameObject,"oncomplete","HandleMessage","oncompleteparams",GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.GameMsg_SceneAnimationCompleted:
					{
						m_owner.m_fsm.PopAndPushState (m_owner.m_stateNormal);
					}
					break;
			}
		}
	}

	public class StateNormal : IFsmState<HelpPopup>
	{
		public override void Enter(GameMsg msg)
		{
		}

		public override void HandleMessage (GameMsg msg)
		{
			switch (msg.m_id)
			{
				case MsgID.System_OnKeyBack:       // 핸드폰의 back 버튼. 혹시 플랫폼이라 다를 수 있으므로 체크해보도록 한다.
                case MsgID.GameMsg_BtnMsgBack:
				{
					// Both the hardware back key and the on-screen back button close the popup. A
					// click that reaches the Fsm while StateOpen or StateClose is current is
					// ignored, since those states react only to the animation message.
					m_owner.m_fsm.PopAndPushState (m_owner.m_stateClose);
					break;
				}
			}
		}
	}

	public class StateClose : IFsmState<HelpPopup>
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
                        // No result message is handed back with the form.
                        FormManager.GetInstance().PopFormByObject(m_owner, MsgID.None);
					}
                    break;
            }
        }
    }
}

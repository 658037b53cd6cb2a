/*
 * Hosts the game screen as a full-screen UI element: on Start it sizes itself to the screen,
 * builds a GameMediator around itself and enters its open state. Frame updates and messages pass
 * through a small state machine, and only the open state forwards them to the mediator, while the
 * normal and close states drop messages. Pointer down, drag and up are mapped through the main
 * camera into the game board's local space and sent into the state machine as touch messages.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameForm : EventTrigger, IBaseForm
{
	GameMediator m_gameMediator;
	Camera m_mainCamera;

	Fsm<GameForm> m_fsm;
	IFsmState<GameForm> m_stateOpen = new StateOpen();
	IFsmState<GameForm> m_stateNormal = new StateNormal();
	IFsmState<GameForm> m_stateClose = new StateClose();

	GameForm()
	{
		// The state machine is bound to this form so each nested state can reach its private
		// fields through m_owner.
		m_fsm = new Fsm<GameForm>(this);
	}

	void Start()
	{
		transform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenInfo.GetInstance().screenWidth, ScreenInfo.GetInstance().screenHeight);
		m_mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		m_gameMediator = new GameMediator(this);
		// The camera and mediator are set up before the open state starts, since that state
		// forwards to the mediator and the pointer handlers use both.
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
		// Clean-up goes through the state machine like any other message, so it reaches the
		// mediator only while the open state is current.
		m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_ClearResources));
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		Vector3 worldPoint = m_mainCamera.ScreenToWorldPoint(eventData.position);
		// Converts the world point into the board's local space, so the x and y sent with the
		// message are board coordinates rather than screen pixels.
		Vector3 gamePoint = m_gameMediator.gameBoard.transform.worldToLocalMatrix.MultiplyPoint(worldPoint);
		m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TouchDown).SetFloatParam(gamePoint.x, gamePoint.y));
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
		Vector3 worldPoint = m_mainCamera.ScreenToWorldPoint(eventData.position);
		Vector3 gamePoint = m_gameMediator.gameBoard.transform.worldToLocalMatrix.MultiplyPoint(worldPoint);
		m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TouchMove).SetFloatParam(gamePoint.x, gamePoint.y));
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		Vector3 worldPoint = m_mainCamera.ScreenToWorldPoint(eventData.position);
		Vector3 gamePoint = m_gameMediator.gameBoard.transform.worldToLocalMatrix.MultiplyPoint(worldPoint);
		m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TouchUp).SetFloatParam(gamePoint.x, gamePoint.y));
	}

	public class StateOpen : IFsmState<GameForm>
	{
		public override void Enter(GameMsg msg)
		{
		}

		public override void Update(float fDTime)
		{
			m_owner.m_gameMediator.GameUpdate(fDTime);
		}

		public override void HandleMessage(GameMsg msg)
		{
			m_owner.m_gameMediator.HandleMessage(msg);
		}
	}

	public class StateNormal : IFsmState<GameForm>
	{
		public override void Enter(GameMsg msg)
		{
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}

	public class StateClose : IFsmState<GameForm>
	{
		public override void Enter(GameMsg msg)
		{
		}
		public override void HandleMessage(GameMsg msg)
		{
		}
	}

}

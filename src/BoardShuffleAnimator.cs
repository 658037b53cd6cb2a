public class BoardShuffleAnimator : IUpdateAble, IMsgAble
{
	private GameBoard m_gameBoard;

	private GameCamera m_gameCamera;

	private Fsm<BoardShuffleAnimator> m_fsm;

	private IFsmState<BoardShuffleAnimator> m_stateShrink = new ShrinkAnimation();

	private IFsmState<BoardShuffleAnimator> m_stateSpreadCircle = new SpreadCircleAnimation();

	private IFsmState<BoardShuffleAnimator> m_stateExchange = new ExchangeAnimation();

	public BoardShuffleAnimator(GameBoard gameBoard, GameCamera gameCamera)
	{
		m_fsm = new Fsm<BoardShuffleAnimator>(this);
		m_gameBoard = gameBoard;
		m_gameCamera = gameCamera;
		SetStateByAnimationType(GameOption.GetInstance().boardShuffleAnimationType);
	}

	private void SetStateByAnimationType(BoardShuffleAnimationType animationType)
	{
		switch (animationType)
		{
		case BoardShuffleAnimationType.AnimationRandom:
			SetStateByAnimationType((BoardShuffleAnimationType)UnityEngine.Random.Range(1, 4));
			break;
		case BoardShuffleAnimationType.AnimationShrink:
			m_fsm.PushState(m_stateShrink);
			break;
		case BoardShuffleAnimationType.AnimationSpreadCircle:
			m_fsm.PushState(m_stateSpreadCircle);
			break;
		case BoardShuffleAnimationType.AnimationExchange:
			m_fsm.PushState(m_stateExchange);
			break;
		}
	}

	public void GameUpdate(float fDTime)
	{
		m_fsm.Update(fDTime);
	}

	public void HandleMessage(GameMsg msg)
	{
		m_fsm.HandleMessage(msg);
	}

	public class ShrinkAnimation : IFsmState<BoardShuffleAnimator>
	{
		private const float ShrinkTime = 0.7f;

		private const float WaitTime = 0.3f;

		private const float SpreadTime = 0.7f;

		private int m_nStep;

		private float m_fAnimationTime;

		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;
			m_fAnimationTime = 0f;
			UnityEngine.Vector3 cameraCenter = m_owner.m_gameCamera.cameraCenter;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				mahjongTile.endPosition = cameraCenter;
				mahjongTile.startPosition = mahjongTile.currentPosition;
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.7f)
				{
					m_fAnimationTime = 0.7f;
					m_nStep++;
				}
				float num = m_fAnimationTime / 0.7f;
				num = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInBack, num, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * num;
					mahjongTile.compSpriteRenderer.color = new UnityEngine.Vector4(1f, 1f, 1f, 0.5f + 0.5f * num);
				}
				if (m_nStep == 1)
				{
					m_fAnimationTime = 0f;
				}
			}
			else if (m_nStep == 1)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.3f)
				{
					m_fAnimationTime = 0f;
					m_nStep++;
				}
			}
			else if (m_nStep == 2)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.7f)
				{
					m_fAnimationTime = 0.7f;
					m_nStep++;
				}
				float num2 = m_fAnimationTime / 0.7f;
				num2 = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutBack, num2, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int j = 0; j < m_owner.m_gameBoard.m_lstTiles.Count; j++)
				{
					MahjongTile mahjongTile2 = m_owner.m_gameBoard.m_lstTiles[j];
					mahjongTile2.currentPosition = mahjongTile2.endPosition + (mahjongTile2.basePosition - mahjongTile2.endPosition) * num2;
				}
			}
			else
			{
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}

	public class SpreadCircleAnimation : IFsmState<BoardShuffleAnimator>
	{
		private const float SpreadTime = 0.7f;

		private const float RotationTime = 0.25f;

		private const float ShrinkTime = 0.7f;

		private int m_nStep;

		private float m_fAnimationTime;

		private UnityEngine.Vector3 m_vBoardCenter = default(UnityEngine.Vector3);

		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;
			m_fAnimationTime = 0f;
			m_vBoardCenter = m_owner.m_gameCamera.cameraCenter;
			float num = ScreenInfo.GetInstance().screenWidth / m_owner.m_gameCamera.cameraScale.x;
			float num2 = ScreenInfo.GetInstance().screenHeight / m_owner.m_gameCamera.cameraScale.y;
			float num3 = UnityEngine.Mathf.Min(num, num2);
			float num4 = num3 * 0.4f;
			float num5 = num3 * 0.6f;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				float num6 = UnityEngine.Random.Range(num4, num5);
				mahjongTile.direction = new UnityEngine.Vector3(0f, num6, 0f);
				float angle = UnityEngine.Random.Range(0f, 360f);
				mahjongTile.direction = UnityEngine.Quaternion.AngleAxis(angle, new UnityEngine.Vector3(0f, 0f, 1f)) * mahjongTile.direction;
				mahjongTile.startPosition = mahjongTile.currentPosition;
				mahjongTile.endPosition = m_vBoardCenter + mahjongTile.direction;
				mahjongTile.velocity = 0f - UnityEngine.Random.Range(360f, 720f);
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.7f)
				{
					m_fAnimationTime = 0.7f;
					m_nStep++;
				}
				float num = m_fAnimationTime / 0.7f;
				num = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutCubic, num, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * num;
				}
				if (m_nStep == 1)
				{
					m_fAnimationTime = 0f;
				}
			}
			else if (m_nStep == 1)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.25f)
				{
					m_fAnimationTime = 0.25f;
					m_nStep++;
				}
				for (int j = 0; j < m_owner.m_gameBoard.m_lstTiles.Count; j++)
				{
					MahjongTile mahjongTile2 = m_owner.m_gameBoard.m_lstTiles[j];
					mahjongTile2.direction = UnityEngine.Quaternion.AngleAxis(mahjongTile2.velocity * fDTime / 20f, new UnityEngine.Vector3(0f, 0f, 1f)) * mahjongTile2.direction;
					mahjongTile2.currentPosition = m_vBoardCenter + mahjongTile2.direction;
				}
				if (m_nStep == 2)
				{
					m_fAnimationTime = 0f;
					for (int k = 0; k < m_owner.m_gameBoard.m_lstTiles.Count; k++)
					{
						MahjongTile mahjongTile3 = m_owner.m_gameBoard.m_lstTiles[k];
						mahjongTile3.startPosition = mahjongTile3.currentPosition;
						mahjongTile3.endPosition = mahjongTile3.basePosition;
					}
				}
			}
			else if (m_nStep == 2)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 0.7f)
				{
					m_fAnimationTime = 0.7f;
					m_nStep++;
				}
				float num2 = m_fAnimationTime / 0.7f;
				num2 = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInBack, num2, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int l = 0; l < m_owner.m_gameBoard.m_lstTiles.Count; l++)
				{
					MahjongTile mahjongTile4 = m_owner.m_gameBoard.m_lstTiles[l];
					mahjongTile4.currentPosition = mahjongTile4.startPosition + (mahjongTile4.endPosition - mahjongTile4.startPosition) * num2;
				}
				if (m_nStep == 3)
				{
					m_fAnimationTime = 0f;
				}
			}
			else
			{
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}

	public class ExchangeAnimation : IFsmState<BoardShuffleAnimator>
	{
		private const float AnimationTime = 1.5f;

		private int m_nStep;

		private float m_fAnimationTime;

		public override void Enter(GameMsg msg)
		{
			m_nStep = 0;
			m_fAnimationTime = 0f;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				mahjongTile.startPosition = mahjongTile.currentPosition;
				mahjongTile.endPosition = mahjongTile.basePosition;
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= 1.5f)
				{
					m_nStep++;
				}
				m_fAnimationTime = UnityEngine.Mathf.Min(m_fAnimationTime, 1.5f);
				float num = m_fAnimationTime / 1.5f;
				num = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInOutQuad, num, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * num;
					mahjongTile.compSpriteRenderer.color = new UnityEngine.Vector4(1f, 1f, 1f, 0.5f + 0.5f * num);
				}
			}
			else
			{
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}
}

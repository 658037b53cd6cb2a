/// <summary>
/// Plays one of three shuffle animations that carry every board tile back to its basePosition, with
/// the style taken from GameOption at construction or picked at random. The animator owns an Fsm
/// and forwards GameUpdate and HandleMessage to it. Each nested state records per-tile start and
/// end positions in Enter, then advances a step counter with one shared timer in Update. Because
/// all tiles share one eased rate per frame, they move in lockstep. After the last step, the state
/// posts GameMsg_BoardAnimationCompleted to FormManager on every later update.
/// </summary>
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
			// The int overload of Random.Range excludes 4, so this recurses once with enum value
			// 1, 2 or 3; a value no case matches pushes no state.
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

		/// <summary>
		/// Step 0 shrinks, 1 waits, 2 spreads, and 3 or more only reports completion; Enter resets
		/// it so a reused instance starts over.
		/// </summary>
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
				// Every tile collapses toward the camera center, which also serves as the starting
				// point for the later spread.
				mahjongTile.endPosition = cameraCenter;
				mahjongTile.startPosition = mahjongTile.currentPosition;
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= ShrinkTime)
				{
					// Clamping the timer makes the last shrink frame use a rate of exactly 1, so
					// tiles finish on the center rather than short of it.
					m_fAnimationTime = ShrinkTime;
					m_nStep++;
				}
				float fRate = m_fAnimationTime / ShrinkTime;
				fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInBack, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
					// Alpha follows the same eased rate, rising from 0.5 to 1 as the tiles reach
					// the center.
					mahjongTile.compSpriteRenderer.color = new UnityEngine.Vector4(1f, 1f, 1f, 0.5f + 0.5f * fRate);
				}
				if (m_nStep == 1)
				{
					// The timer is cleared only after this frame has drawn at the clamped time, so
					// the wait step starts counting from zero.
					m_fAnimationTime = 0f;
				}
			}
			else if (m_nStep == 1)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= WaitTime)
				{
					// Overshoot past WaitTime is dropped, and the spread begins on the next
					// update.
					m_fAnimationTime = 0f;
					m_nStep++;
				}
			}
			else if (m_nStep == 2)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= SpreadTime)
				{
					m_fAnimationTime = SpreadTime;
					m_nStep++;
				}
				float fRate = m_fAnimationTime / SpreadTime;
				fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutBack, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					// Tiles spread from the center to basePosition with EaseOutBack, so the whole
					// effect lasts about 0.7 + 0.3 + 0.7 = 1.7 seconds.
					mahjongTile.currentPosition = mahjongTile.endPosition + (mahjongTile.basePosition - mahjongTile.endPosition) * fRate;
				}
			}
			else
			{
				// This is reached on every update after the spread ends, so the message repeats
				// for as long as this state stays current.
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
			float fScreenInWidth = ScreenInfo.GetInstance().screenWidth / m_owner.m_gameCamera.cameraScale.x;
			float fScreenInHeight = ScreenInfo.GetInstance().screenHeight / m_owner.m_gameCamera.cameraScale.y;
			float fViewSize = UnityEngine.Mathf.Min(fScreenInWidth, fScreenInHeight);
			float fMinRadius = fViewSize * 0.4f;
			// The radius follows the smaller screen side, e.g. a 19.2 by 10.8 view gives radii
			// from 4.32 to 6.48.
			float fMaxRadius = fViewSize * 0.6f;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				float fRadius = UnityEngine.Random.Range(fMinRadius, fMaxRadius);
				mahjongTile.direction = new UnityEngine.Vector3(0f, fRadius, 0f);
				float angle = UnityEngine.Random.Range(0f, 360f);
				// Rotating (0, r, 0) by a random angle about the z axis gives a random point on a
				// circle of radius r, kept in direction for the later spin.
				mahjongTile.direction = UnityEngine.Quaternion.AngleAxis(angle, new UnityEngine.Vector3(0f, 0f, 1f)) * mahjongTile.direction;
				mahjongTile.startPosition = mahjongTile.currentPosition;
				mahjongTile.endPosition = m_vBoardCenter + mahjongTile.direction;
				// Used in step 1 as a spin rate; it is divided by 20 there, so the spin is
				// velocity/20 degrees per second.
				mahjongTile.velocity = -UnityEngine.Random.Range(360f, 720f);
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= SpreadTime)
				{
					m_fAnimationTime = SpreadTime;
					m_nStep++;
				}
				float fRate = m_fAnimationTime / SpreadTime;
				fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutCubic, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
				}
				if (m_nStep == 1)
				{
					m_fAnimationTime = 0f;
				}
			}
			else if (m_nStep == 1)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= RotationTime)
				{
					m_fAnimationTime = RotationTime;
					m_nStep++;
				}
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					// Rotating the stored offset keeps the radius fixed; over the 0.25 s step a
					// velocity of -360 turns about 4.5 degrees and -720 about 9.
					mahjongTile.direction = UnityEngine.Quaternion.AngleAxis(mahjongTile.velocity * fDTime / 20f, new UnityEngine.Vector3(0f, 0f, 1f)) * mahjongTile.direction;
					mahjongTile.currentPosition = m_vBoardCenter + mahjongTile.direction;
				}
				if (m_nStep == 2)
				{
					m_fAnimationTime = 0f;
					// Retargets each tile from wherever the spin left it to its basePosition, so
					// step 2 can reuse the common start-to-end interpolation.
					for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
					{
						MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
						mahjongTile.startPosition = mahjongTile.currentPosition;
						mahjongTile.endPosition = mahjongTile.basePosition;
					}
				}
			}
			else if (m_nStep == 2)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= ShrinkTime)
				{
					m_fAnimationTime = ShrinkTime;
					m_nStep++;
				}
				float fRate = m_fAnimationTime / ShrinkTime;
				fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInBack, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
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
				// The tile moves straight from its current position to basePosition in a single
				// phase.
				mahjongTile.endPosition = mahjongTile.basePosition;
			}
		}

		public override void Update(float fDTime)
		{
			if (m_nStep == 0)
			{
				m_fAnimationTime += fDTime;
				if (m_fAnimationTime >= AnimationTime)
				{
					m_nStep++;
				}
				// Clamping after the step check lets the frame that reaches 1.5 s still draw at a
				// rate of 1, so tiles land exactly on basePosition.
				m_fAnimationTime = UnityEngine.Mathf.Min(m_fAnimationTime, AnimationTime);
				float fRate = m_fAnimationTime / AnimationTime;
				fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInOutQuad, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
				for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
				{
					MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
					mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
					// Alpha rises from 0.5 to 1 along with the EaseInOutQuad rate.
					mahjongTile.compSpriteRenderer.color = new UnityEngine.Vector4(1f, 1f, 1f, 0.5f + 0.5f * fRate);
				}
			}
			else
			{
				// This runs on the first update after the move finishes and on every update after
				// that.
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}
}

/// <summary>
/// Animates every board tile off screen, either dropping it downward or scattering it sideways,
/// with the style taken from GameOption at construction or picked at random. The animator owns an
/// Fsm, pushes the chosen state once, and forwards GameUpdate and HandleMessage to it. Each state's
/// Enter gives every tile its current position as the start, a random end at least one view size
/// away, a delay scaled by boardPos.h and a 1.2-second duration. Update then moves each tile on its
/// own clock with EaseInCubic easing. Once no tile is still animating, the state posts
/// GameMsg_BoardAnimationCompleted to FormManager.
/// </summary>
public class BoardOutAnimator : IUpdateAble, IMsgAble
{
	private GameBoard m_gameBoard;

	private GameCamera m_gameCamera;

	/// <summary>
	/// Runs the one state pushed in the constructor; the nested states reach the board and camera
	/// through their m_owner back-reference.
	/// </summary>
	private Fsm<BoardOutAnimator> m_fsm;

	private IFsmState<BoardOutAnimator> m_stateDropDownAnimation = new DropDownAnimation();

	private IFsmState<BoardOutAnimator> m_stateScatterAnimation = new ScatterAnimation();

	public BoardOutAnimator(GameBoard gameBoard, GameCamera gameCamera)
	{
		m_gameBoard = gameBoard;
		m_gameCamera = gameCamera;
		m_fsm = new Fsm<BoardOutAnimator>(this);
		SetStateByAnimationType(GameOption.GetInstance().boardOutAnimationType);
	}

	private void SetStateByAnimationType(BoardOutAnimationType animationType)
	{
		switch (animationType)
		{
		case BoardOutAnimationType.AnimationRandom:
			// With int arguments Random.Range excludes the upper bound, so this recurses once with
			// enum value 1 or 2; a value no case matches pushes no state.
			SetStateByAnimationType((BoardOutAnimationType)UnityEngine.Random.Range(1, 3));
			break;
		case BoardOutAnimationType.AnimationDropDown:
			m_fsm.PushState(m_stateDropDownAnimation);
			break;
		case BoardOutAnimationType.AnimationScatter:
			m_fsm.PushState(m_stateScatterAnimation);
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

	public class DropDownAnimation : IFsmState<BoardOutAnimator>
	{
		private float m_fViewHeight;

		private UnityEngine.Vector3 m_vBoardCenter = default(UnityEngine.Vector3);

		public override void Enter(GameMsg msg)
		{
			m_vBoardCenter = m_owner.m_gameCamera.cameraCenter;
			// Converts screen pixels to world units, e.g. a screenHeight of 1080 at cameraScale.y
			// 100 gives a view height of 10.8.
			m_fViewHeight = ScreenInfo.GetInstance().screenHeight / m_owner.m_gameCamera.cameraScale.y;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				mahjongTile.animationCompleted = false;
				mahjongTile.elapsedTime = 0f;
				// Higher tiles start later: h 0 starts at once and h 3 waits 0.9 s, so the whole
				// drop takes about 0.3 times the largest h plus 1.2 seconds.
				mahjongTile.delayTime = mahjongTile.boardPos.h * 0.3f;
				mahjongTile.animationTime = 1.2f;
				mahjongTile.startPosition = mahjongTile.currentPosition;
				// With a view height of 10.8, the tile ends between 10.8 and 21.6 units below
				// where it started; x and z stay the same.
				mahjongTile.endPosition = new UnityEngine.Vector3(mahjongTile.startPosition.x, mahjongTile.startPosition.y - m_fViewHeight - UnityEngine.Random.Range(0f, m_fViewHeight), mahjongTile.startPosition.z);
			}
		}

		public override void Update(float fDTime)
		{
			bool bCompleted = true;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				// The tile's own per-frame update runs before this frame's position change is
				// applied.
				mahjongTile.GameUpdate(fDTime);
				if (!mahjongTile.animationCompleted)
				{
					if (mahjongTile.delayTime > 0f)
					{
						// Time left over in the frame that ends the delay is not added to
						// elapsedTime, so motion begins on the next frame.
						mahjongTile.delayTime -= fDTime;
					}
					else
					{
						mahjongTile.elapsedTime += fDTime;
						if (mahjongTile.elapsedTime >= mahjongTile.animationTime)
						{
							mahjongTile.animationCompleted = true;
							// Snapping to endPosition makes the tile land exactly on its target
							// even when elapsedTime overshoots the duration.
							mahjongTile.currentPosition = mahjongTile.endPosition;
						}
						else
						{
							float fRate = mahjongTile.elapsedTime / mahjongTile.animationTime;
							fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInCubic, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
							mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
						}
					}
					// This is also reached on the frame a tile finishes, so the message goes out
					// on the update after the last tile completes, and again on every later
					// update.
					bCompleted = false;
				}
			}
			if (bCompleted)
			{
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}

	public class ScatterAnimation : IFsmState<BoardOutAnimator>
	{
		private UnityEngine.Vector3 m_vBoardCenter = default(UnityEngine.Vector3);

		public override void Enter(GameMsg msg)
		{
			m_vBoardCenter = m_owner.m_gameCamera.cameraCenter;
			float fScreenInWidth = ScreenInfo.GetInstance().screenWidth / m_owner.m_gameCamera.cameraScale.x;
			float fScreenInHeight = ScreenInfo.GetInstance().screenHeight / m_owner.m_gameCamera.cameraScale.y;
			int nDirection = 0;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				// Tiles left of the camera center fly left and all others fly right, so a tile
				// exactly on the center goes right.
				nDirection = (mahjongTile.currentPosition.x < m_vBoardCenter.x) ? -1 : 1;
				mahjongTile.animationCompleted = false;
				mahjongTile.elapsedTime = 0f;
				mahjongTile.delayTime = mahjongTile.boardPos.h * 0.3f;
				mahjongTile.animationTime = 1.2f;
				mahjongTile.startPosition = mahjongTile.currentPosition;
				// With a view of 19.2 by 10.8 and center y 0, x moves outward by 19.2 to 38.4
				// units and y lands anywhere from -5.4 to 5.4, regardless of where the tile
				// started vertically.
				mahjongTile.endPosition = new UnityEngine.Vector3(mahjongTile.startPosition.x + (fScreenInWidth + UnityEngine.Random.Range(0f, fScreenInWidth)) * nDirection, m_vBoardCenter.y + fScreenInHeight / 2f - UnityEngine.Random.Range(0f, fScreenInHeight), mahjongTile.startPosition.z);
			}
		}

		public override void Update(float fDTime)
		{
			bool bCompleted = true;
			for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
			{
				MahjongTile mahjongTile = m_owner.m_gameBoard.m_lstTiles[i];
				mahjongTile.GameUpdate(fDTime);
				if (!mahjongTile.animationCompleted)
				{
					if (mahjongTile.delayTime > 0f)
					{
						mahjongTile.delayTime -= fDTime;
					}
					else
					{
						mahjongTile.elapsedTime += fDTime;
						if (mahjongTile.elapsedTime >= mahjongTile.animationTime)
						{
							mahjongTile.animationCompleted = true;
							mahjongTile.currentPosition = mahjongTile.endPosition;
						}
						else
						{
							float fRate = mahjongTile.elapsedTime / mahjongTile.animationTime;
							fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseInCubic, fRate, 0f, 1f, 1f, 0.5f, 0.5f);
							mahjongTile.currentPosition = mahjongTile.startPosition + (mahjongTile.endPosition - mahjongTile.startPosition) * fRate;
						}
					}
					bCompleted = false;
				}
			}
			if (bCompleted)
			{
				FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
			}
		}

		public override void HandleMessage(GameMsg msg)
		{
		}
	}
}

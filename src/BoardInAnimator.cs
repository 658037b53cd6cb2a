/*
 * Moves the board's tiles into their resting positions when a game starts, using a state machine
 * that holds one of two states: tiles slide in from the sides, or tiles drop from above. The
 * constructor picks the state from GameOption and resolves the random option to one of the two.
 * GameUpdate and HandleMessage forward to the FSM. Each state's Enter sets a start position, delay
 * and duration for every tile. Its Update advances the tiles until all have reached basePosition,
 * then sends BoardAnimationCompleted to FormManager.
 */
using UnityEngine;

public class BoardInAnimator : IUpdateAble, IMsgAble 
{
    private GameBoard m_gameBoard;
    private GameCamera m_gameCamera;

    // FSM
    private Fsm<BoardInAnimator> m_fsm;
    /// <summary>
    /// Each state object is created once per animator and shared through the FSM.
    /// </summary>
    private IFsmState<BoardInAnimator> m_stateSideInAnimation = new SideInAnimation();
    private IFsmState<BoardInAnimator> m_stateDropDownAnimation = new DropDownAnimation();

    public BoardInAnimator(GameBoard gameBoard, GameCamera gameCamera)
    {
        m_gameBoard = gameBoard;
        m_gameCamera = gameCamera;

        // The FSM must exist before SetStateByAnimationType runs, because that method pushes onto
        // it.
        m_fsm = new Fsm<BoardInAnimator>(this);
        SetStateByAnimationType (GameOption.GetInstance().boardInAnimationType);
    }

    private void SetStateByAnimationType(BoardInAnimationType animationType)
    {
        switch (animationType)
        {
            case BoardInAnimationType.AnimationRandom:
                // Integer Random.Range excludes the upper bound, so this yields 1 or 2. The value
                // is cast back to the enum and dispatched again. A value with no matching case
                // pushes no state.
                SetStateByAnimationType((BoardInAnimationType)Random.Range(1, 3));
                break;
            case BoardInAnimationType.AnimationSideIn:
                m_fsm.PushState(m_stateSideInAnimation);
                break;
            case BoardInAnimationType.AnimationDropDown:
                m_fsm.PushState(m_stateDropDownAnimation);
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

    public class SideInAnimation : IFsmState<BoardInAnimator>
    {
        private const float AnimationTime = 1.2f;

        public override void Enter(GameMsg msg)
        {
            Vector3 vBoardCenter = m_owner.m_gameCamera.cameraCenter;
            // Screen pixels divided by camera scale give the visible width in world units.
            float fScreenInWidth = ScreenInfo.GetInstance().screenWidth / m_owner.m_gameCamera.cameraScale.x;
            
            // Start X lies past the left screen edge by a further 126 screen pixels, or past the
            // right edge by 42 pixels, each converted to world units.
            float fLeftStartX = vBoardCenter.x - fScreenInWidth / 2.0f - 126 / m_owner.m_gameCamera.cameraScale.x;
            float fRightStartX = vBoardCenter.x + fScreenInWidth / 2.0f + 42 / m_owner.m_gameCamera.cameraScale.x;

            for( int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++ )
            {
                MahjongTile tile = m_owner.m_gameBoard.m_lstTiles[i];

                // Each tile picks a side at random and is placed up to another half screen width
                // further out. Its vertical offset from the board center is halved, so the tiles
                // spread back out vertically as they arrive.
                if( Random.Range(0, 2) == 1 )
                {
                    tile.currentPosition = new Vector3(fLeftStartX - Random.Range(0, fScreenInWidth / 2.0f),
                        vBoardCenter.y + (tile.currentPosition.y - vBoardCenter.y) * 0.5f,
                        tile.currentPosition.z);
                }
                else
                {
                    tile.currentPosition = new Vector3(fRightStartX + Random.Range(0, fScreenInWidth / 2.0f),
                        vBoardCenter.y + (tile.currentPosition.y - vBoardCenter.y) * 0.5f,
                        tile.currentPosition.z);
                }                
                tile.elapsedTime = 0;
                // The delay grows with the tile's h level by 0.48 s per level (1.2 × 0.4). For
                // example, h = 2 waits 0.96 s, so higher layers arrive later.
                tile.delayTime = AnimationTime * tile.boardPos.h * 0.4f;
                // The duration is 1.2 s plus up to 0.36 s of random extra, so tiles at one level
                // do not land in lockstep.
                tile.animationTime = AnimationTime + Random.Range(0, AnimationTime) * 0.3f;
                tile.animationCompleted = false;

                // startPosition is captured after currentPosition is moved, so it becomes the
                // origin of the interpolation.
                tile.startPosition = tile.currentPosition;
            }
        }

        public override void Update(float fDTime)
        {
            bool bCompleted = true;
            for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
            {
                MahjongTile tile = m_owner.m_gameBoard.m_lstTiles[i];
                // Finished tiles get their own per-frame update. Tiles still in flight are driven
                // only by this state.
                if (tile.animationCompleted)
                {
                    tile.GameUpdate(fDTime);
                    continue;
                }

                if (tile.delayTime > 0)
                {
                    // While a tile's delay remains, it stays at its start position. Time left over
                    // when the delay crosses zero is not added to elapsedTime.
                    tile.delayTime -= fDTime;
                }
                else
                {
                    tile.elapsedTime += fDTime;
                    if (tile.elapsedTime >= tile.animationTime)
                    {
                        // The final frame snaps the tile exactly to basePosition, so no easing
                        // error remains.
                        tile.currentPosition = tile.basePosition;
                        tile.animationCompleted = true;
                    }
                    else
                    {
                        float fRate = tile.elapsedTime / tile.animationTime;
                        // The linear progress is passed through EaseOutQuad before it is used to
                        // interpolate from start to base.
                        fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRate, 0, 1, 1, 0.5f, 0.5f);
                        tile.currentPosition = tile.startPosition + (tile.basePosition - tile.startPosition) * fRate;
                        // Alpha follows the eased progress, so tiles fade in while they slide.
                        tile.compSpriteRenderer.color = new Color(1, 1, 1, fRate);
                    }
                }

                // Reached only for tiles that are still delayed or moving.
                bCompleted = false;
            }

            if (bCompleted)
            {
                // Sent on every frame in which all tiles are done, for as long as this state keeps
                // being updated.
                FormManager.GetInstance().HandleMessage(GameMsg.Create(MsgID.GameMsg_BoardAnimationCompleted));
            }
        }

        public override void HandleMessage(GameMsg msg)
        {

        }
    }

    public class DropDownAnimation : IFsmState<BoardInAnimator>
    {
        private const float AnimationTime = 1.2f;
        private Vector3 m_vBoardCenter = new Vector3();


        public override void Enter(GameMsg msg)
        {
            m_vBoardCenter = m_owner.m_gameCamera.cameraCenter;
            // Screen height in world units, the same conversion used for width in the side-in
            // state.
            float fScreenInHeight = ScreenInfo.GetInstance().screenHeight / m_owner.m_gameCamera.cameraScale.y;

            for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
            {
                MahjongTile tile = m_owner.m_gameBoard.m_lstTiles[i];

                // The delay is 0.3 s per h level and does not depend on AnimationTime. For
                // example, h = 3 waits 0.9 s.
                tile.delayTime = tile.boardPos.h * 0.3f;
                tile.elapsedTime = 0;
                tile.animationCompleted = false;

                tile.animationTime = AnimationTime;

                tile.endPosition = tile.basePosition;
                // The tile starts one to two screen heights above its rest position, with x and z
                // unchanged. Unlike side-in, alpha is not animated.
                tile.startPosition = new Vector3(tile.endPosition.x, tile.endPosition.y + fScreenInHeight + Random.Range(0, fScreenInHeight), tile.endPosition.z);
                tile.currentPosition = tile.startPosition;

            }
        }

        public override void Update(float fDTime)
        {
            bool bCompleted = true;
            for (int i = 0; i < m_owner.m_gameBoard.m_lstTiles.Count; i++)
            {
                MahjongTile tile = m_owner.m_gameBoard.m_lstTiles[i];
                if (tile.animationCompleted)
                {
                    tile.GameUpdate(fDTime);
                    continue;
                }

                if (tile.delayTime > 0)
                {
                    tile.delayTime -= fDTime;
                }
                else
                {
                    tile.elapsedTime += fDTime;
                    if (tile.elapsedTime >= tile.animationTime)
                    {
                        tile.currentPosition = tile.basePosition;
                        tile.animationCompleted = true;
                    }
                    else
                    {
                        float fRate = tile.elapsedTime / tile.animationTime;
                        fRate = EasingFunction.GetInstance().GetPosition(EasingFunction.FunctionType.EaseOutQuad, fRate, 0, 1, 1, 0.5f, 0.5f);
                        // The tile falls from startPosition to basePosition along the same
                        // EaseOutQuad curve.
                        tile.currentPosition = tile.startPosition + (tile.basePosition - tile.startPosition) * fRate;
                    }
                }

                bCompleted = false;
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

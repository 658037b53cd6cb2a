/*
 * Runs one session of a tile-matching board game: the constructor builds the board, camera,
 * background and HUD controls under the game form, then starts a stack-based state machine (m_fsm)
 * at StateOpen. The nested states (open, board-in, normal play, shuffle, undo, no-move, restart,
 * clear, close) reach the mediator through m_owner and switch between each other with
 * PopAndPushState. GameUpdate takes the frame delta, fades the board tint and advances the state
 * machine only while the game form is the top form. HandleMessage handles option and
 * background/foreground messages itself and forwards the rest to the current state. Board progress
 * is kept in a binary save file that is written to a temporary file and then moved into place, and
 * is read back when a game is created.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

/// <summary>
/// The nine state objects are created once as field initialisers and reused on every visit, so each
/// Enter must reset any per-visit fields it depends on.
/// </summary>
public class GameMediator : IMsgAble, IUpdateAble
{

#region state declaration
    /// <summary>
    /// Moves on to board-in only after two separate events have arrived, in either order: the end
    /// of the form fade-in and the game-build-completed message.
    /// </summary>
    public class StateOpen : IFsmState<GameMediator>
    {
        /// <summary>
        /// Set by GameMsg_GameBuildCompleted, which CreateGame sends through FormManager.
        /// </summary>
        bool m_bBuildCompleted = false;
        /// <summary>
        /// Set by the SceneAnimationCompleted message that the fade-in tween delivers when it
        /// finishes.
        /// </summary>
        bool m_bAnimationCompleted = false;

        public StateOpen()
        {
        }

        public override void Enter(GameMsg msg)
        {
            m_owner.CreateGame();

            // Both flags start false on each entry because this state object is reused between
            // sessions.
            m_bBuildCompleted = false;
            m_bAnimationCompleted = false;

            // The board stays hidden during the opening; StateBoardIn activates it.
            m_owner.m_gameBoard.gameObject.SetActive(false);

            for (int i = 0; i < m_owner.m_lstTopMenu.Count; i++)
            {
                // Each top menu slides from y 300 back to its placed position over 0.5 s, after a
                // 0.5 s delay; the list only holds the controls enabled by the options.
                iTween.MoveFrom(m_owner.m_lstTopMenu[i], iTween.Hash(
                    "y", 300, "easeType", "easeOutQuad", "time", 0.5f, "delay", 0.5f));
            }

            for (int i = 0; i < m_owner.m_lstBottomMenu.Count; i++)
            {
                // Bottom controls slide in the same way from y -300.
                iTween.MoveFrom(m_owner.m_lstBottomMenu[i], iTween.Hash(
                    "y", -300, "easeType", "easeOutQuad", "time", 0.5f, "delay", 0.5f));
            }

               // iTween invokes HandleMessage on the form's object with a SceneAnimationCompleted
               // message when the 1 s fade from alpha 0 ends, which is how m_bAnimationCompleted
               // gets set.
               iTween.FadeFrom(m_owner.m_gameForm.gameObject, iTween.Hash(
                "alpha", 0, "time", 1,
                "oncompletetarget", m_owner.m_gameForm.gameObject,
                "oncomplete", "HandleMessage",
                "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        public override void Update(float fDTime)
        {
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    m_bAnimationCompleted = true;
                    CheckChangeState();
                    break;
                case MsgID.GameMsg_GameBuildCompleted:
                    m_bBuildCompleted = true;
                    CheckChangeState();
                    break;
            }
        }

        /// <summary>
        /// Called after either flag is set, so the transition happens on whichever of the two
        /// events arrives second.
        /// </summary>
        void CheckChangeState()
        {
            if (m_bAnimationCompleted && m_bBuildCompleted)
            {
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateBoardIn);
            }
        }
    }

    /// <summary>
    /// Shows the board and plays the entry animation, then hands over to normal play when the
    /// animator reports GameMsg_BoardAnimationCompleted.
    /// </summary>
    public class StateBoardIn : IFsmState<GameMediator>
    {
        BoardInAnimator m_animator;

        public StateBoardIn()
        {
        }

        public override void Enter(GameMsg msg)
        {
            m_owner.m_gameBoard.gameObject.SetActive(true);

            // A new animator is built on every entry from the current board and camera; Exit drops
            // it.
            m_animator = new BoardInAnimator(m_owner.m_gameBoard, m_owner.m_gameCamera);
        }

        public override void Update(float fDTime)
        {
            m_animator.GameUpdate(fDTime);
            m_owner.m_backgroundManager.GameUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_BoardAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    break;
            }
        }

        public override void Exit()
        {
            m_animator = null;
        }
    }

    /// <summary>
    /// The interactive play state: input, menus and the highlight toggle are only enabled while
    /// this state is active, and every tile match is evaluated here.
    /// </summary>
    public class StateNormal : IFsmState<GameMediator>
    {
        public StateNormal()
        {
        }

        public override void Enter(GameMsg msg)
        {
            // Enabled here and disabled again in Exit, so no other state accepts menu or toggle
            // input.
            m_owner.m_btnToggleHighlight.interactable = true;
            m_owner.m_gameMenu.m_bInteractable = true;
            m_owner.m_controlMenu.m_bInteractable = true;

            // Refreshes the available-pair counter for the board as it stands on entry, such as
            // after a shuffle or undo.
            m_owner.CalcModifyMatchPairCount();
        }

        public override void Update(float fDTime)
        {
            m_owner.GameUpdateCommon(fDTime);

            // The score only starts updating once a dead tile exists or an undo has been used, and
            // only while no popup form covers the game form.
            if (m_owner.gameBoard.m_lstDeadTiles.Count > 0 || m_owner.gameBoard.boardData.undoCount > 0)
            {
                if (FormManager.GetInstance().GetTopForm() == m_owner.m_gameForm)
                    m_owner.m_gameBoard.ScoreUpdate(fDTime);
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_TouchDown:
                    // The pick result is not used; both pocket menus close on every touch-down
                    // either way.
                    if (false == m_owner.m_gameBoard.PickTile(msg.m_fParam[0], msg.m_fParam[1]))
                    {

                    }
                    m_owner.m_gameMenu.MakeClosedState();
                    m_owner.m_controlMenu.MakeClosedState();
                    break;
                // After recording the match, the branches below decide between clearing the stage,
                // finishing the last tiles automatically, declaring no moves, or saving and
                // continuing.
                case MsgID.GameMsg_TileMatchCompleted:
                    m_owner.m_gameBoard.boardData.MatchTile();

                    // No tiles left on the board means the stage is cleared.
                    if (m_owner.m_gameBoard.m_lstTiles.Count == 0)
                    {
                        m_owner.m_matchPairControl.ModifyMatchPairCount(0);

                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateClear);
                    }
                    else if (MahjongTile.m_lstMatchingTile.Count == 0)
                    {
                        // The branch is only reached when no matching animation is running; with
                        // exactly one opened tile the remaining tiles are finished through
                        // MatchingRemainTiles and the counter shows 0.
                        if (m_owner.m_gameBoard.GetOpenedTileCount() == 1)
                        {
                            m_owner.m_matchPairControl.ModifyMatchPairCount(0);

                            m_owner.m_gameBoard.MatchingRemainTiles();
                        }
                        else
                        {
                            List<MahjongTile> lstTile = new List<MahjongTile>();
                            // GatherMatchingTiles fills lstTile with the tiles that still have a
                            // partner; an empty list means no legal move remains.
                            m_owner.m_gameBoard.GatherMatchingTiles(lstTile);
                            if (lstTile.Count == 0)
                            {
                                m_owner.m_matchPairControl.ModifyMatchPairCount(0);

                                m_owner.m_fsm.PopAndPushState(m_owner.m_stateNoMove);
                            }                            
                            else
                            {
                                // Pairs are tiles divided by two, so 6 matchable tiles show 3
                                // pairs.
                                m_owner.m_matchPairControl.ModifyMatchPairCount( lstTile.Count / 2 );

                                // The board is saved only after a match that leaves moves
                                // available, so a resume restores a playable position.
                                m_owner.SaveToFile();
                            }
                        }
                    }

                    break;
                case MsgID.GameMsg_StartNewGame:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    break;
                case MsgID.GameMsg_ShowLevelPopup:
                    m_owner.ShowStageListPopup();
                    break;
                case MsgID.GameMsg_GotoMainMenu:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
                case MsgID.GameMsg_TileHighlightChanged:
                    SoundManager.GetInstance().PlaySound(SoundIndex.Button);
                    // The flag comes from the toggle's isOn value, packed as the first boolean
                    // param by OnToggleHighlight.
                    m_owner.m_gameBoard.boardData.tileHighlightOn = msg.m_bParam[0];
                    break;
                case MsgID.System_OnKeyBack:
                case MsgID.System_ResumeApplication:
                    // The pause popup is suppressed while a tile-matching animation is in
                    // progress.
                    if (MahjongTile.m_lstMatchingTile.Count == 0)
                    {
                        PausePopup form = GameObject.Instantiate<PausePopup>(
                            ResourceManager.GetInstance().m_pausePopup);
                        FormManager.GetInstance().PushFormBack(form);
                    }
                    break;
                case MsgID.GameMsg_PocketButtonClicked:
                    {
                        // msg.m_object carries the pocket container's GameObject; comparing its
                        // component with the two menus tells which one was pressed, and
                        // m_nParam[0] is the button index.
                        PocketButtonContainer control = ((GameObject)msg.m_object).GetComponent<PocketButtonContainer>();
                        if (control == m_owner.m_gameMenu)
                        {
                            // Menu buttons are ignored while a tile-matching animation is running.
                            if(MahjongTile.m_lstMatchingTile.Count == 0)
                            {
                                switch (msg.m_nParam[0])
                                {
                                    // Game menu buttons: 0 stage list, 1 options popup, 2 help
                                    // popup, 3 close to the title.
                                    case 0:
                                        m_owner.ShowStageListPopup();
                                        break;
                                    case 1:
                                        {
                                            OptionPopup form = GameObject.Instantiate<OptionPopup>(
                                                            ResourceManager.GetInstance().m_optionPopup);
                                            FormManager.GetInstance().PushFormBack(form);
                                        }
                                        break;
                                    case 2:
                                        {
                                            HelpPopup form = GameObject.Instantiate<HelpPopup>(
                                                            ResourceManager.GetInstance().m_helpPopup);
                                            FormManager.GetInstance().PushFormBack(form);
                                        }

                                        break;
                                    case 3:
                                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                                        break;
                                }                                
                            }
                        }
                        else if (control == m_owner.m_controlMenu)
                        {
                            if (MahjongTile.m_lstMatchingTile.Count == 0)
                            {
                                switch (msg.m_nParam[0])
                                {
                                    // Control menu buttons: 0 hint, 1 shuffle, 2 undo, 3 restart.
                                    case 0:
                                        m_owner.m_gameBoard.HintTile();
                                        break;
                                    case 1:
                                        if (m_owner.m_gameBoard.IsShuffleEnable())
                                        {
                                            // The boolean param true reaches StateShuffle.Enter,
                                            // which passes it to IncreaseShuffleCount; the no-move
                                            // path enters shuffle without building this message.
                                            m_owner.m_fsm.PopAndPushState(m_owner.m_stateShuffle, GameMsg.Create(MsgID.None).SetBooleanParam(true));
                                        }
                                        break;
                                    case 2:
                                        // The state only changes when UndoTile reports that an
                                        // undo was started; StateUndo then waits for
                                        // TileUndoCompleted.
                                        if(m_owner.m_gameBoard.UndoTile())
                                        {
                                            m_owner.m_fsm.PopAndPushState(m_owner.m_stateUndo);
                                        }
                                        break;
                                    case 3:
                                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                                        break;
                                }
                            }
                        }
                    }

                    break;
            }
        }

        public override void Exit()
        {
            m_owner.m_btnToggleHighlight.interactable = false;
            m_owner.m_gameMenu.m_bInteractable = false;
            m_owner.m_controlMenu.m_bInteractable = false;
        }
    }

    /// <summary>
    /// Shuffles the tiles and plays the shuffle animation, returning to normal play when it ends; a
    /// failed shuffle goes straight back to normal.
    /// </summary>
    public class StateShuffle : IFsmState<GameMediator>
    {
        BoardShuffleAnimator m_animator;

        public StateShuffle()
        {
        }

        public override void Enter(GameMsg msg)
        {
            if (m_owner.m_gameBoard.ShuffleTiles())
            {
                // The open flags and animator are set up only after ShuffleTiles has reported
                // success.
                m_owner.m_gameBoard.ModifyTileOpenFlag();
                m_animator = new BoardShuffleAnimator(m_owner.m_gameBoard, m_owner.m_gameCamera);

                // Any picked tile and the dead-tile list are cleared because the tile layout is
                // about to change.
                m_owner.m_gameBoard.CancelTilePick();
                MahjongTile.m_lstDeadTile.Clear();

                // The argument is the first boolean param of the message that entered this state.
                m_owner.m_gameBoard.IncreaseShuffleCount(msg.m_bParam[0]);
            }
            else
            {
                m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
            }
        }

        public override void Update(float fDTime)
        {
            m_owner.GameUpdateCommon(fDTime);
            m_animator.GameUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_BoardAnimationCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    break;
            }
        }

        public override void Exit()
        {
            m_animator = null;

        }
    }

    /// <summary>
    /// Moves the camera target and waits until the undo animation reports
    /// GameMsg_TileUndoCompleted.
    /// </summary>
    public class StateUndo : IFsmState<GameMediator>
    {        
        public StateUndo()
        {
        }

        public override void Enter(GameMsg msg)
        {
            m_owner.m_gameCamera.SetTargetTransform(true, true);
        }

        public override void Update(float fDTime)
        {
            m_owner.GameUpdateCommon(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_TileUndoCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateNormal);
                    break;
            }
        }
    }

    /// <summary>
    /// Entered when no pair is left; with auto-reshuffle on it shows a short notice and shuffles
    /// after one second, otherwise it shows a popup and waits for the player's choice.
    /// </summary>
    public class StateNoMove : IFsmState<GameMediator>
    {
        float m_fDelayTime;
        NotifyText notifyText;
        bool m_bInitNotifyText;

        public StateNoMove()
        {
        }

        public override void Enter(GameMsg msg)
        {
            // Reset on each entry because the state object is reused.
            m_fDelayTime = 0f;
            notifyText = null;
            m_bInitNotifyText = false;

            if (GameOption.GetInstance().useAutoReshuffle)
            {
                // The notice is created under the game form rather than pushed as a form.
                notifyText = GameObject.Instantiate<NotifyText>(ResourceManager.GetInstance().m_simpleNoMoveMove);

                GameUtil.TransformSetParent(m_owner.m_gameForm.transform, notifyText.transform);
            }
            else
            {
                // Without auto-reshuffle the popup decides the next step through the messages
                // handled below.
                NoMoreMovePopup form = GameObject.Instantiate<NoMoreMovePopup>(
                            ResourceManager.GetInstance().m_noMoreMovePopup);

                FormManager.GetInstance().PushFormBack(form);
            }
        }

        public override void Update(float fDTime)
        {
            m_owner.GameUpdateCommon(fDTime);

            if (GameOption.GetInstance().useAutoReshuffle)
            {
                // The notice text is sent on the first Update rather than in Enter, guarded so it
                // is sent only once per visit.
                if (!m_bInitNotifyText)
                {
                    notifyText.SendMessage("Init", "No More Move!");
                    m_bInitNotifyText = true;
                }

                // Delay accumulates frame deltas; at 60 frames per second it passes 1 s after
                // about 61 frames.
                m_fDelayTime += fDTime;
                if (m_fDelayTime > 1f)
                {
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateShuffle);
                }
            }
        }

        /// <summary>
        /// These messages come from the no-more-move popup: new game, shuffle, or back to the main
        /// menu.
        /// </summary>
        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_StartNewGame:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    break;
                case MsgID.GameMsg_ShuffleBoard:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateShuffle);
                    break;
                case MsgID.GameMsg_GotoMainMenu:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateClose);
                    break;
            }
        }

        public override void Exit()
        {
            // Only the reference is dropped; the notice object itself is not destroyed here.
            if (notifyText != null)
            {
                notifyText = null;
            }
        }
    }

    /// <summary>
    /// Starts a fresh game: clears the star gauge and the save file, plays the board-out animation
    /// when tiles remain, then builds a new board and moves to board-in.
    /// </summary>
    public class StateRestart : IFsmState<GameMediator>
    {
        BoardOutAnimator m_animator;

        public StateRestart()
        {
        }

        public override void Enter(GameMsg msg)
        {
            m_owner.m_starGageControl.Reset();

            // Deleting the save first makes CreateGameFromSaveFile return false, so CreateGame
            // always builds a new board here.
            GameMediator.RemoveSaveFile();

            // With an empty board, as after a clear, there is nothing to animate out and the game
            // is built at once.
            if (m_owner.m_gameBoard.m_lstTiles.Count == 0)
            {
                m_owner.CreateGame();
            }
            else
            {
                m_owner.m_gameBoard.CancelTilePick();
                m_animator = new BoardOutAnimator(m_owner.m_gameBoard, m_owner.m_gameCamera);
            }

            m_owner.m_gameMenu.MakeClosedState();
            m_owner.m_controlMenu.MakeClosedState();
        }

        public override void Update(float fDTime)
        {
            m_animator.GameUpdate(fDTime);
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                // The old board has finished leaving; building now leads to
                // GameMsg_GameBuildCompleted below.
                case MsgID.GameMsg_BoardAnimationCompleted:
                    m_owner.CreateGame();
                    break;
                case MsgID.GameMsg_GameBuildCompleted:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateBoardIn);
                    break;
            }
        }

        public override void Exit()
        {
            m_animator = null;
        }
    }

    /// <summary>
    /// Shows the result popup one second after the last match, then waits for the player to pick
    /// the next game.
    /// </summary>
    public class StateClear : IFsmState<GameMediator>
    {
        /// <summary>
        /// Step 0 counts down; any later step does nothing, so the popup is created once.
        /// </summary>
        int m_nStep;
        float m_fRemainDelayTime;

        public StateClear()
        {
        }

        public override void Enter(GameMsg msg)
        {
            m_nStep = 0;
            m_fRemainDelayTime = 1.0f;
        }

        public override void Update(float fDTime)
        {
            m_owner.GameUpdateCommon(fDTime);

            if (m_nStep == 0)
            {
                m_fRemainDelayTime -= fDTime;
                if (m_fRemainDelayTime <= 0f)
                {
                    m_nStep++;
                    // The save is removed so a finished board is not restored on the next launch.
                    GameMediator.RemoveSaveFile();

                    ResultPopup popup = GameObject.Instantiate<ResultPopup>(
                        ResourceManager.GetInstance().m_resultPopup);
                    FormManager.GetInstance().PushFormBack(popup);
                    // SendMessage passes the board data to the popup's SetResultData.
                    popup.SendMessage("SetResultData", m_owner.m_gameBoard.boardData);
                }                
            }
            else
            {
                
            }
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_RestartGame:
                    m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    break;
                case MsgID.GameMsg_NextGame:
                case MsgID.GameMsg_StageListPopupClosed:
                    // Advances to the next level in the category; e.g. with 10 layouts, level 8
                    // goes to 9, while level 9 moves to level 0 of the next category.
                    if (GameDB.GetInstance().playingLevel < GameDB.GetInstance().GetPlayingLayoutCount() - 1)
                    {
                        GameDB.GetInstance().playingLevel++;
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    }
                    else if (GameDB.GetInstance().playingCategory < GameDB.GetInstance().categoryCount - 1)
                    {
                        GameDB.GetInstance().playingCategory++;
                        GameDB.GetInstance().playingLevel = 0;
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    }
                    else
                    {
                        // With the last level of the last category done, the level is chosen by
                        // SetPlayingLevelWithMinimumUnPlayedGame.
                        GameDB.GetInstance().SetPlayingLevelWithMinimumUnPlayedGame();
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    }

                    break;
                case MsgID.GameMsg_ShowLevelPopup:
                    m_owner.ShowStageListPopup();
                    break;
                case MsgID.GameMsg_StartNewGame:
                    {
                        m_owner.m_fsm.PopAndPushState(m_owner.m_stateRestart);
                    }
                    break;
            }
        }
    }
    

    /// <summary>
    /// Leaves the game: pushes the title form, stops the game form from taking messages, fades it
    /// out, and pops it when the fade completes.
    /// </summary>
    public class StateClose : IFsmState<GameMediator>
    {
        public StateClose()
        {
        }

        public override void Enter(GameMsg msg)
        {
            // title 으로 넘어가거나 main menu....

            FormManager.GetInstance().PushFormBack(
                GameObject.Instantiate<TitleForm>(
                            ResourceManager.GetInstance().m_titleForm));

            // Stops further messages reaching the game form while it fades out under the title
            // form.
            FormManager.GetInstance().SetFormMessageAcceptable(m_owner.m_gameForm, false);

            m_owner.m_gameBoard.gameObject.SetActive(false);

            // The tween's completion message is handled below and triggers the final clean-up.
            iTween.FadeTo(m_owner.m_gameForm.gameObject, iTween.Hash(
                "alpha", 0, "time", 1,
                "oncompletetarget", m_owner.m_gameForm.gameObject,
                "oncomplete", "HandleMessage",
                "oncompleteparams", GameMsg.Create(MsgID.GameMsg_SceneAnimationCompleted)));
        }

        public override void HandleMessage(GameMsg msg)
        {
            switch (msg.m_id)
            {
                case MsgID.GameMsg_SceneAnimationCompleted:
                    // Static tile state is reset before the game form is popped so a later session
                    // starts clean.
                    MahjongTile.ResetStaticVariable();
                    FormManager.GetInstance().PopFormByObject(m_owner.m_gameForm, MsgID.None);
                    break;
            }
        }
    }

#endregion state declaration
    #region attribute

    /// <summary>
    /// The form that owns this mediator; all created controls are parented under it.
    /// </summary>
    GameForm m_gameForm;
    GameBoard m_gameBoard;
    BackgroundManager m_backgroundManager;
    GameCamera m_gameCamera;

    /// <summary>
    /// The two pocket menus are linked as a couple and share the time control in the constructor.
    /// </summary>
    PocketButtonContainer m_gameMenu;
    PocketButtonContainer m_controlMenu;
    StarGageControl m_starGageControl;
    Toggle m_btnToggleHighlight;
    MatchPairControl m_matchPairControl;
    TimeControl m_timeControl;

    #region state

    /// <summary>
    /// One instance per state, kept for the mediator's lifetime and compared by reference in
    /// GameUpdate and HandleMessage.
    /// </summary>
    IFsmState<GameMediator> m_stateOpen = new StateOpen();
    IFsmState<GameMediator> m_stateBoardIn = new StateBoardIn();
    IFsmState<GameMediator> m_stateNormal = new StateNormal();
    IFsmState<GameMediator> m_stateShuffle = new StateShuffle();
    IFsmState<GameMediator> m_stateUndo = new StateUndo();
    IFsmState<GameMediator> m_stateNoMove = new StateNoMove();
    IFsmState<GameMediator> m_stateRestart = new StateRestart();
    IFsmState<GameMediator> m_stateClear = new StateClear();
    IFsmState<GameMediator> m_stateClose = new StateClose();

    #endregion state

    Fsm<GameMediator> m_fsm;

    /// <summary>
    /// The first CreateGame skips the background notification and tile sprite reload that later
    /// games perform.
    /// </summary>
    bool m_bFirstGame = true;

    /// <summary>
    /// Controls slid in by StateOpen; filled in the constructor according to the display options.
    /// </summary>
    List<GameObject> m_lstTopMenu = new List<GameObject>();
    List<GameObject> m_lstBottomMenu = new List<GameObject>();

    #endregion attribute

    public GameBoard gameBoard
    {
        get { return m_gameBoard; }
    }
    public GameCamera gameCamera
    {
        get { return m_gameCamera; }
    }

    /// <summary>
    /// Order matters: the FSM exists before any state is pushed, the camera needs the board, and
    /// StateOpen is pushed last because its Enter uses the board, menus and slide-in lists.
    /// </summary>
    public GameMediator(GameForm gameForm)
    {
        m_gameForm = gameForm;

        m_fsm = new Fsm<GameMediator>(this);

        m_backgroundManager = GameObject.Instantiate<BackgroundManager>(
                                ResourceManager.GetInstance().m_backgroundManager);
        GameUtil.TransformSetParent(m_gameForm.gameObject.transform, m_backgroundManager.gameObject.transform);

        m_gameBoard = GameObject.Instantiate<GameBoard>(
                                ResourceManager.GetInstance().m_gameBoard);
        GameUtil.TransformSetParent(m_gameForm.gameObject.transform, m_gameBoard.gameObject.transform);
        // Gives the board a back-reference to this mediator.
        m_gameBoard.m_game = this;
        
        m_timeControl = GameObject.Instantiate<TimeControl>(
                                        ResourceManager.GetInstance().m_timeControl);
        GameUtil.TransformSetParent(m_gameForm.transform, m_timeControl.transform);
        // The time display sits 12 units below the top edge, centred.
        m_timeControl.transform.localPosition = new Vector3(0f, ScreenInfo.GetInstance().screenHalfHeight - 12f, 0f);

        m_gameMenu = GameObject.Instantiate<PocketButtonContainer>(
                                            ResourceManager.GetInstance().m_gameMenuButtonGroup);
        GameUtil.TransformSetParent(m_gameForm.transform, m_gameMenu.transform);
        // The game menu is pinned to the top-left corner and keeps its prefab z; the control menu
        // goes to the top-right corner.
        m_gameMenu.transform.localPosition =
            new Vector3(-ScreenInfo.GetInstance().screenHalfWidth,
                                ScreenInfo.GetInstance().screenHalfHeight, m_gameMenu.transform.localPosition.z);

        m_controlMenu = GameObject.Instantiate<PocketButtonContainer>(
                                                ResourceManager.GetInstance().m_controlMenuButtonGroup);
        GameUtil.TransformSetParent(m_gameForm.transform, m_controlMenu.transform);
        m_controlMenu.transform.localPosition =
            new Vector3(ScreenInfo.GetInstance().screenHalfWidth,
                                ScreenInfo.GetInstance().screenHalfHeight);

        // Each menu references the other as its couple, and both share the time control.
        m_gameMenu.coupleControl = m_controlMenu;
        m_gameMenu.timeControl = m_timeControl;
        m_controlMenu.coupleControl = m_gameMenu;
        m_controlMenu.timeControl = m_timeControl;

        // Menus stay non-interactive until StateNormal enables them.
        m_gameMenu.m_bInteractable = false;
        m_controlMenu.m_bInteractable = false;

        m_starGageControl = GameObject.Instantiate<StarGageControl>(
                                    ResourceManager.GetInstance().m_starGageControl);
        GameUtil.TransformSetParent(m_gameForm.transform, m_starGageControl.transform);
        // The star gauge sits 42 units above the bottom edge.
        m_starGageControl.transform.localPosition =
            new Vector3(0f, -ScreenInfo.GetInstance().screenHalfHeight + 42f, 0f);

        m_matchPairControl = GameObject.Instantiate<MatchPairControl>(
                                        ResourceManager.GetInstance().m_matchPairControl);
        GameUtil.TransformSetParent(m_gameForm.transform, m_matchPairControl.transform);
        // The pair counter sits 60 units left of the right edge, on the bottom edge.
        m_matchPairControl.transform.localPosition =
            new Vector3(ScreenInfo.GetInstance().screenHalfWidth - 60f, -ScreenInfo.GetInstance().screenHalfHeight, 0f);


        m_btnToggleHighlight = GameObject.Instantiate<Toggle>(
                                        ResourceManager.GetInstance().m_btnToggleHighlight);

        GameUtil.TransformSetParent(m_gameForm.transform, m_btnToggleHighlight.transform);
        m_btnToggleHighlight.transform.localPosition =
            new Vector3(-ScreenInfo.GetInstance().screenHalfWidth,
                        -ScreenInfo.GetInstance().screenHalfHeight,
                        0f);

        // The handler ignores bIsOn and reads the toggle's isOn itself in OnToggleHighlight.
        m_btnToggleHighlight.onValueChanged.AddListener((bool bIsOn) =>
        {
            OnToggleHighlight(m_btnToggleHighlight);
        });

        m_btnToggleHighlight.interactable = false;

        m_gameCamera = new GameCamera(m_gameBoard);


        // Initial visibility follows the options; later option changes arrive as messages handled
        // in HandleMessage.
        ShowStarGage();
        ShowPairControl();
        ShowTimeControl();

        m_lstTopMenu.Add(m_gameMenu.gameObject);
        m_lstTopMenu.Add(m_controlMenu.gameObject);

        // Hidden controls are left out of the slide-in lists.
        if (GameOption.GetInstance().showTime)
        {
            m_lstTopMenu.Add(m_timeControl.gameObject);
        }

        m_lstBottomMenu.Add(m_btnToggleHighlight.gameObject);

        if (GameOption.GetInstance().showGage)
        {
            m_lstBottomMenu.Add(m_starGageControl.gameObject);
        }

        if (GameOption.GetInstance().showPair)
        {
            m_lstBottomMenu.Add(m_matchPairControl.gameObject);
        }

        m_fsm.PushState(m_stateOpen);

        Input.multiTouchEnabled = true;
    }

    /// <summary>
    /// Sends straight to the state machine, bypassing HandleMessage's switch; only StateNormal acts
    /// on GameMsg_TileHighlightChanged.
    /// </summary>
    public void OnToggleHighlight( Toggle control )
    {
        m_fsm.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileHighlightChanged).SetBooleanParam(control.isOn));
    }

    void ShowStarGage()
    {
        m_starGageControl.gameObject.SetActive(GameOption.GetInstance().showGage);
    }
    void ShowPairControl()
    {
        m_matchPairControl.gameObject.SetActive(GameOption.GetInstance().showPair);
    }
    void ShowTimeControl()
    {
        m_timeControl.gameObject.SetActive(GameOption.GetInstance().showTime);
    }

    /// <summary>
    /// Tint alpha moves at 2.5 per second toward 0 while another form is on top and toward 1 while
    /// the game form is on top, e.g. 1.0 with a 0.1 s frame drops to 0.75; a full fade takes 0.4 s.
    /// </summary>
    public void GameUpdate(float fDTime)
    {
        if (FormManager.GetInstance().GetTopForm() != m_gameForm)
        {
            if (m_gameBoard.m_vTintColor.w > 0f)
            {
                m_gameBoard.m_vTintColor.w -= fDTime * 2.5f;
                m_gameBoard.m_vTintColor.w = Mathf.Max(0f, m_gameBoard.m_vTintColor.w);
            }
        }
        else
        {
            if (m_gameBoard.m_vTintColor.w < 1f)
            {
                m_gameBoard.m_vTintColor.w += fDTime * 2.5f;
                m_gameBoard.m_vTintColor.w = Mathf.Min(1f, m_gameBoard.m_vTintColor.w);
            }

            // States are only advanced while the game form is on top, so popups freeze gameplay.
            m_fsm.Update(fDTime);
        }

        // The time display is refreshed every frame, even while covered.
        m_timeControl.ModifyTime(m_gameBoard.boardData.clearTime);

        // Board-in, shuffle and restart pass true to UpdateTileColor; all other states pass false.
        if (m_fsm.topState == m_stateBoardIn ||
                m_fsm.topState == m_stateShuffle ||
                m_fsm.topState == m_stateRestart)
        {
            m_gameBoard.UpdateTileColor(fDTime, true);
        }
        else
        {
            m_gameBoard.UpdateTileColor(fDTime, false);
        }

        m_backgroundManager.GameUpdate(fDTime);
    }

    /// <summary>
    /// Shared per-frame update used by play-related states; StateBoardIn and StateRestart do not
    /// call it.
    /// </summary>
    void GameUpdateCommon(float fDTime)
    {
        m_gameBoard.GameUpdate(fDTime);
        m_gameCamera.GameUpdate(fDTime);
        m_starGageControl.GameUpdate(fDTime);
    }

    public void HandleMessage(GameMsg msg)
    {
        switch (msg.m_id)
        {
            // Consumed here and not forwarded to the states.
            case MsgID.GameMsg_ClearResources:
                break;

            case MsgID.GameMsg_BackgroundArtChanged:
                m_backgroundManager.HandleMessage(msg);
                break;

            case MsgID.GameMsg_TileArtChanged:
                // Tile sprites are reloaded and broadcast to every tile only when tileIndex is
                // nonzero.
                if (GameOption.GetInstance().tileIndex != 0)
                {
                    ResourceManager.GetInstance().LoadTileSprites(-1);
                    m_gameBoard.BroadcastMessageToAllTiles(msg);
                }
                break;

            case MsgID.GameMsg_ShowGageChanged:
                ShowStarGage();
                break;
            case MsgID.GameMsg_ShowPairChanged:
                ShowPairControl();
                break;
            case MsgID.GameMsg_ShowTimeChanged:
                ShowTimeControl();
                break;

            case MsgID.GameMsg_FormEnterBackground:
                // Moving to the background fades out the HUD and turns off multi-touch.
                HideControlMenus();
                Input.multiTouchEnabled = false;
                break;
            case MsgID.GameMsg_FormEnterForeground:
                // Nothing is restored while closing, because the game form is fading out.
                if (m_fsm.topState != m_stateClose)
                {
                    ShowControlMenus();
                    Input.multiTouchEnabled = true;
                }

                break;
            case MsgID.GameMsg_TileMatchCompleted:
                // The camera is retargeted before the state sees the match, and only when no
                // matching animation is in progress.
                if (MahjongTile.m_lstMatchingTile.Count == 0)
                {
                    m_gameCamera.SetTargetTransform(true, false);
                }

                m_fsm.HandleMessage(msg);
                break;

            default:
                m_fsm.HandleMessage(msg);
                break;
        }
    }

    /// <summary>
    /// Fades every HUD control to alpha 0 over 0.5 s and detaches the star twinkle particles.
    /// </summary>
    void HideControlMenus()
    {
        iTween.FadeTo(m_controlMenu.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));
        iTween.FadeTo(m_gameMenu.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));

        iTween.FadeTo(m_btnToggleHighlight.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));
        iTween.FadeTo(m_starGageControl.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));
        iTween.FadeTo(m_matchPairControl.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));
        iTween.FadeTo(m_timeControl.gameObject, iTween.Hash(
           "alpha", 0f, "time", 0.5f));

        m_starGageControl.DetachAllStarTwinkleParticle();
    }

    void ShowControlMenus()
    {
        // Controls are only faded back in when no other form covers the game form.
        if (FormManager.GetInstance().GetTopForm() == m_gameForm)
        {
            iTween.FadeTo(m_controlMenu.gameObject, iTween.Hash(
                "alpha", 1, "time", 0.5f));
            iTween.FadeTo(m_gameMenu.gameObject, iTween.Hash(
                "alpha", 1, "time", 0.5f));

            iTween.FadeTo(m_btnToggleHighlight.gameObject, iTween.Hash(
                "alpha", 1, "time", 0.5f));
            iTween.FadeTo(m_starGageControl.gameObject, iTween.Hash(
               "alpha", 1, "time", 0.5f));
            iTween.FadeTo(m_matchPairControl.gameObject, iTween.Hash(
               "alpha", 1, "time", 0.5f));
            iTween.FadeTo(m_timeControl.gameObject, iTween.Hash(
               "alpha", 1, "time", 0.5f));
        }
    }

    #region support function

    /// <summary>
    /// The real save; writes go to SaveFileNameTmp first and are then moved over it.
    /// </summary>
    private const string SaveFileName = "instantsavefile.dat";
    private const string SaveFileNameTmp = "instantsavefiletmp.dat";

    /// <summary>
    /// Builds a board from the save file if one exists, otherwise a new one, then announces the
    /// build and syncs the HUD to the new board data.
    /// </summary>
    void CreateGame()
    {
        m_matchPairControl.Reset();
        m_timeControl.Reset();

        if (!CreateGameFromSaveFile())
        {
            CreateNewGame();
        }

        // The board stays inactive here; StateBoardIn activates it for the entry animation.
        m_gameBoard.gameObject.SetActive(false);
        m_gameCamera.SetTargetTransform(false, true);

        // This broadcast is how StateOpen and StateRestart learn that the build has finished.
        FormManager.GetInstance().HandleMessage(
            GameMsg.Create(MsgID.GameMsg_GameBuildCompleted));

        // If the value changes, Unity's Toggle raises onValueChanged, which routes
        // TileHighlightChanged to the current state; only StateNormal acts on it.
        m_btnToggleHighlight.isOn = m_gameBoard.boardData.tileHighlightOn;
        m_starGageControl.Init(m_gameBoard);

        if (m_bFirstGame)
        {
            m_bFirstGame = false;
        }
        else
        {
            m_backgroundManager.HandleMessage(
                GameMsg.Create(MsgID.GameMsg_GameBuildCompleted));

            ResourceManager.GetInstance().LoadTileSprites(-1);
        }

        // Runs after the board exists so the counter shows its pairs.
        CalcModifyMatchPairCount();

        AdManager.GetInstance().ShowInterstitialAD();
    }

    /// <summary>
    /// Reseeds, builds a new board, and saves at once so a new game can be resumed even before any
    /// match.
    /// </summary>
    void CreateNewGame()
    {
        GameUtil.RandomInit();
        m_gameBoard.CreateNewBoard();
        
        SaveToFile();
    }

    /// <summary>
    /// Returns false only when no save file exists; otherwise loads the saved tileset's sprites,
    /// reseeds, and rebuilds the board from the file.
    /// </summary>
    bool CreateGameFromSaveFile()
    {
        if (false == SaveFileExist())
        {
            return false;
        }

        ResourceManager.GetInstance().LoadTileSprites( GameOption.GetInstance().lastPlayingTileset );

        GameUtil.RandomInit();        

        BinaryFormatter binFormat = new BinaryFormatter();
        // FileMode.Open needs the file to exist, which SaveFileExist checked above; the using
        // block closes the stream after reading.
        using (FileStream fStream = File.Open(GameUtil.GetSaveFileNameWithPath(SaveFileName), FileMode.Open))
            m_gameBoard.CreateBoardFromSaveFile(binFormat, fStream);
        
        return true;
    }

    /// <summary>
    /// Writes to the temporary file first, then replaces the real save, so an interrupted write
    /// does not damage the existing save.
    /// </summary>
    void SaveToFile()
    {
        string name = GameUtil.GetSaveFileNameWithPath(SaveFileNameTmp);

        BinaryFormatter binFormat = new BinaryFormatter();
        using (FileStream fStream = File.Create(name))
            m_gameBoard.SaveToFile(binFormat, fStream);
        
        // File.Move throws when the destination exists, so the old save is deleted first;
        // File.Delete does nothing if the file is missing.
        RemoveSaveFile();
        File.Move(name, GameUtil.GetSaveFileNameWithPath(SaveFileName));
    }

    /// <summary>
    /// Static so the states and other code can check or clear the save without a mediator instance.
    /// </summary>
    public static bool SaveFileExist()
    {
        return File.Exists(GameUtil.GetSaveFileNameWithPath(SaveFileName));
    }
    public static void RemoveSaveFile()
    {
        File.Delete(GameUtil.GetSaveFileNameWithPath(SaveFileName));
    }
  
    void ShowStageListPopup()
    {
        StageListPopup popup =  GameObject.Instantiate<StageListPopup>(
                        ResourceManager.GetInstance().m_stageListPopup);
        // The popup opens on the category and level currently being played.
        popup.SetPlayingCategory(GameDB.GetInstance().playingCategory, GameDB.GetInstance().playingLevel);
        FormManager.GetInstance().PushFormBack(popup);
    }

    void CalcModifyMatchPairCount()
    {
        List<MahjongTile> lstTile = new List<MahjongTile>();
        m_gameBoard.GatherMatchingTiles(lstTile);
        // Integer division, so 7 gathered tiles show 3 pairs.
        m_matchPairControl.ModifyMatchPairCount(lstTile.Count / 2);
    }
    #endregion support function
}

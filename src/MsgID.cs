/// <summary>
/// Lists the message identifiers passed between parts of the game. They fall into groups: system
/// input, screen and animation flow, game commands, settings changes, menu and level-list controls,
/// board play and title actions. No member is given a number, so each takes its position counting
/// from None at zero. Adding a member anywhere but just before GameMsg_Count shifts the number of
/// every later member.
/// </summary>
public enum MsgID
{
    /// <summary>
    /// Zero, the default value of any unset MsgID field.
    /// </summary>
    None,

    System_OnKeyBack,               // 안드로이드 Back키 입력
    System_PauseApplication,        // Application 백그라운드로 갔을때 호출
    System_ResumeApplication,        // Application 포어그라운드로 왔을때 호출
        
    GameMsg_FormEnterBackground,
    GameMsg_FormEnterForeground,
    GameMsg_TouchDown,
    GameMsg_TouchMove,
    GameMsg_TouchUp,

    GameMsg_SceneAnimationCompleted,
    GameMsg_JalretecButtonCompleted,
    GameMsg_BtnMsgBack,
    GameMsg_ClearResources,
    GameMsg_StartOpenAnimation,
    GameMsg_StartCloseAnimation,
    GameMsg_ScrollListAnimationCompleted,

    GameMsg_StartNewGame,
    GameMsg_RestartGame,
    GameMsg_NextGame,
    GameMsg_ShuffleBoard,
    GameMsg_GotoMainMenu,
    GameMsg_ReviewYes,
    GameMsg_ReviewNo,
    GameMsg_ReviewLater,
    GameMsg_ResumeGame,
    GameMsg_ShowLevelPopup,
    GameMsg_InActiveGameObjectOutOfScreen,
    GameMsg_FormTouchOutSide,
    GameMsg_BtnMoreGame,
    GameMsg_ResetGame,
    GameMsg_CancelResetGame,
    GameMsg_BtnResetGame,

    GameMsg_BGMRatioChanged,
    GameMsg_EFMRatioChanged,
    GameMsg_BrightnessRatioChanged,
    GameMsg_UseDefaultTileHighlightChanged,
    GameMsg_UseTileMatchAnimationChanged,
    GameMsg_UseAutoZoomInChanged,
    GameMsg_UseAutoReshuffleChanged,
    GameMsg_ShowGageChanged,
    GameMsg_ShowPairChanged,
    GameMsg_ShowTimeChanged,

    GameMsg_LanguageChanged,
    GameMsg_BackgroundArtChanged,
    GameMsg_TileArtChanged,

    GameMsg_MainButtonClicked,
    GameMsg_ChildButtonChicked,
    GameMsg_PocketButtonClicked,
    GameMsg_CoupleControlSpreading,
    GameMsg_MultiToggleButtonClicked,
    GameMsg_StageListPopupClosed,
    GameMsg_StageListItemClicked,
    GameMsg_LevelListShowStageClicked,
    GameMsg_LevelListShowAllClicked,
    GameMsg_LevelListShowPlayedClicked,
    GameMsg_LevelListShowUnPlayedClicked,
    GameMsg_LevelListItemClicked,

    GameMsg_ChangeLevelListShowType,
    GameMsg_LevelListShowTypeChanged,

    GameMsg_TileMatch,
    GameMsg_OtherTileMatch,
    GameMsg_CancelPick,
    GameMsg_TilePick,
    GameMsg_InvalidTilePick,
    GameMsg_InvalidSideTilePick,
    GameMsg_Hinting,
    GameMsg_UndoTile,
    GameMsg_TileMatchCompleted,
    GameMsg_TileUndoCompleted,
    GameMsg_BoardAnimationCompleted,
    GameMsg_GameBuildCompleted,
    GameMsg_GameRestarted,

    GameMsg_TileHighlightChanged,

    GameMsg_TitleContinueGame,
    GameMsg_TitleQuickStartGame,
    GameMsg_TitleSelectLevel,
    GameMsg_TitleExit,


    GameMsg_LevelListControllerAnimationCompleted,
    /// <summary>
    /// Sentinel equal to the member count, 78 here, since every message from None to 77 lies below
    /// it; kept last, it can bound a range check or size a table indexed by MsgID.
    /// </summary>
    GameMsg_Count,
}

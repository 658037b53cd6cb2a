/*
 * Builds what the engine would load: the scene's root objects and every prefab that ResourceManager
 * names, with blank placeholder art. The prefabs sit under an inactive holder, so only their copies
 * run. Buttons, toggles and sliders call their form's On... method through listeners kept in the
 * prefab, which Instantiate points at the copy's form.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every helper that builds prefab parts reads m_prefabs, which Build sets before calling
/// BuildPrefabs. Build must therefore run first and only once.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// m_prefabs is the inactive holder under which each prefab, particle and item template is
	/// placed.
	/// </summary>
	static Transform m_prefabs;

	/// <summary>
	/// Each root is created inactive, and all of them are switched on together at the end. No root
	/// becomes active before the other roots and the prefabs exist. ScreenInfo is made first, so
	/// the sizes read later, such as the level list item count, follow the Screen size already set.
	/// </summary>
	public static void Build()
	{
		ScreenInfo.GetInstance().MakeScreenInfo();	// 지금의 화면 크기로
		GameObject camera = Root("MainCamera");
		camera.AddComponent<Camera>();

		GameObject sound = Root("SoundManager");
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		// Each slot of m_arrAudioData gets a clip named after the SoundIndex value with that
		// number. Only BackgroundMusic and GameMusic are flagged as music. A slot past the enum's
		// last value would take the number itself as its name.
		for (int i = 0; i < soundManager.m_arrAudioData.Length; i++)
		{
			AudioData data = new AudioData();
			data.m_audioClip = new AudioClip();
			data.m_audioClip.name = ((SoundIndex)i).ToString();
			data.m_bBGM = (SoundIndex)i == SoundIndex.BackgroundMusic || (SoundIndex)i == SoundIndex.GameMusic;
			soundManager.m_arrAudioData[i] = data;
		}

		Root("PlayerInfo").AddComponent<PlayerInfo>();
		Root("SocialManager").AddComponent<SocialManager>();
		Root("AppMediator").AddComponent<AppMediator>().m_marketPlace = MarketPlace.Market_Google;

		// The holder must exist before BuildPrefabs, because every prefab is parented into it.
		GameObject holder = Root("Prefabs");
		m_prefabs = holder.transform;
		ResourceManager res = Root("ResourceManager").AddComponent<ResourceManager>();
		BuildPrefabs(res);

		Root("FormManager").AddComponent<FormManager>();

		// 모든 루트를 켠다 (프리팹 보관함은 꺼진 채로 둔다)
		foreach (GameObject root in new List<GameObject>(Engine.RootObjects))
			if (root != holder)
				root.SetActive(true);
	}

	/// <summary>
	/// A new GameObject with no parent is a scene root, and it is switched off right away.
	/// </summary>
	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static void BuildPrefabs(ResourceManager res)
	{
		res.m_titleForm = BuildTitleForm();
		res.m_gameForm = NewPrefab("GameForm", 720, 1280).AddComponent<GameForm>();
		res.m_gameBoard = NewNode("GameBoard", m_prefabs).AddComponent<GameBoard>();
		res.m_mahjongTile = NewSprite("MahjongTile", m_prefabs, null).gameObject.AddComponent<MahjongTile>();
		res.m_sprHintTile = NewSprite("HintTile", m_prefabs, NewPlaceholder("hint", 128, 128));

		// Current and Next start with no sprite.
		BackgroundManager bg = NewNode("Background", m_prefabs).AddComponent<BackgroundManager>();
		NewSprite("Current", bg.transform, null);
		NewSprite("Next", bg.transform, null);
		res.m_backgroundManager = bg;

		// The flag decides whether DestroyParticle is attached to the prefab.
		res.m_ptcTileTail = NewParticle("TileTail", false);
		res.m_ptcTilePickOneShot = NewParticle("TilePickOneShot", true);
		res.m_ptcTilePickLoop = NewParticle("TilePickLoop", false);
		res.m_ptcMatch = NewParticle("Match", true);
		res.m_ptcResultFireWork = NewParticle("FireWork", true);
		res.m_ptcStarGageTwinkle = NewParticle("StarTwinkle", false);

		// One placeholder is made per existing slot, so the count follows the array that
		// ResourceManager already holds.
		for (int i = 0; i < res.m_sprCategoryIcon.Length; i++)
			res.m_sprCategoryIcon[i] = NewPlaceholder("category" + i, 128, 128);
		res.m_sprCategoryAwardMark = new Sprite[] { NewPlaceholder("awardLevels", 64, 64), NewPlaceholder("awardStars", 64, 64) };
		// Index 0 holds the empty star art and index 1 the full one.
		res.m_sprLevelStar = new Sprite[] { NewPlaceholder("starEmpty", 32, 32), NewPlaceholder("starFull", 32, 32) };

		// The two menus mirror each other: direction 0 spreads its parts to the right and
		// direction 1 to the left.
		res.m_gameMenuButtonGroup = BuildPocketMenu("GameMenu", 0, "MenuPanel", "Menu", "LevelList", "Options", "Help", "MainMenu");
		res.m_controlMenuButtonGroup = BuildPocketMenu("ControlMenu", 1, "ControlPanel", "Control", "Hint", "Shuffle", "Undo", "Restart");

		TimeControl time = NewPrefab("TimeControl", 200, 60).AddComponent<TimeControl>();
		time.m_txtTime = NewLabel("Time", time.transform, "00:00");
		res.m_timeControl = time;

		MatchPairControl pair = NewPrefab("PairCount", 120, 60).AddComponent<MatchPairControl>();
		pair.m_txtNumPair = NewLabel("Pairs", pair.transform, "");
		res.m_matchPairControl = pair;

		StarGageControl gage = NewPrefab("StarGauge", 500, 80).AddComponent<StarGageControl>();
		gage.m_sliderScore = NewImage("Gauge", gage.transform, 400, 30);
		gage.m_starSprite = new Sprite[] { NewPlaceholder("gaugeStarEmpty", 48, 48), NewPlaceholder("gaugeStarFull", 48, 48) };
		// Star1 to Star3 fill the first three slots of m_imgStars; Commands compares each one's
		// sprite with m_starSprite[1].
		for (int i = 0; i < 3; i++)
			gage.m_imgStars[i] = NewImage("Star" + (i + 1), gage.transform, 48, 48);
		res.m_starGageControl = gage;

		// The highlight toggle has no listener and no group.
		Image highlight = NewImage("Highlight", m_prefabs, 100, 100);
		res.m_btnToggleHighlight = highlight.gameObject.AddComponent<Toggle>();

		NotifyText notify = NewPrefab("NoMoreMove", 600, 100).AddComponent<NotifyText>();
		notify.m_txtNotify = NewLabel("Text", notify.transform, "");
		res.m_simpleNoMoveMove = notify;

		res.m_stageListItem = BuildStageListItem();
		res.m_stageListPopup = BuildStageListPopup();
		res.m_optionPopup = BuildOptionPopup();
		res.m_resultPopup = BuildResultPopup();

		// Each popup below is a full 720 x 1280 rect holding a title label and buttons, which call
		// the named methods on the popup.
		PausePopup pause = NewPrefab("PausePopup", 720, 1280).AddComponent<PausePopup>();
		NewLabel("Title", pause.transform, "Pause");
		NewButton("Resume", pause.transform, pause, "OnClickResume");
		NewButton("Restart", pause.transform, pause, "OnClickRestart");
		NewButton("LevelList", pause.transform, pause, "OnClickLayout");
		NewButton("MainMenu", pause.transform, pause, "OnClickMainMenu");
		res.m_pausePopup = pause;

		NoMoreMovePopup noMove = NewPrefab("NoMoreMovePopup", 720, 1280).AddComponent<NoMoreMovePopup>();
		NewLabel("Title", noMove.transform, "No More Move!");
		NewButton("Restart", noMove.transform, noMove, "OnClickRestart");
		NewButton("Shuffle", noMove.transform, noMove, "OnClickShuffle");
		NewButton("MainMenu", noMove.transform, noMove, "OnClickGotoMenu");
		res.m_noMoreMovePopup = noMove;

		ReviewPopup review = NewPrefab("ReviewPopup", 720, 1280).AddComponent<ReviewPopup>();
		NewLabel("Title", review.transform, "Rate this game?");
		NewButton("Yes", review.transform, review, "OnClickYes");
		NewButton("No", review.transform, review, "OnClickNo");
		NewButton("Later", review.transform, review, "OnClickLater");
		res.m_reviewPopup = review;

		ResetAlertPopup reset = NewPrefab("ResetAlertPopup", 720, 1280).AddComponent<ResetAlertPopup>();
		NewLabel("Title", reset.transform, "Reset all records?");
		NewButton("Reset", reset.transform, reset, "OnClickReset");
		NewButton("Cancel", reset.transform, reset, "OnClickCancel");
		res.m_resetAlertPopup = reset;

		HelpPopup help = NewPrefab("HelpPopup", 720, 1280).AddComponent<HelpPopup>();
		NewLabel("Text", help.transform, "Match two open tiles of the same picture.");
		NewButton("Back", help.transform, help, "OnClickBack");
		res.m_helpPopup = help;
	}

	/// <summary>
	/// The particle is created under the holder and then moved under the form, so that copies of
	/// the form carry their own particle. Its material gets a white tint at half alpha.
	/// </summary>
	static TitleForm BuildTitleForm()
	{
		GameObject go = NewPrefab("TitleForm", 720, 1280);
		TitleForm form = go.AddComponent<TitleForm>();
		form.m_sprBackground = NewSprite("Background", go.transform, NewPlaceholder("title", 1440, 1280));
		form.m_ptcSunshine = NewParticle("Sunshine", false);
		form.m_ptcSunshine.transform.SetParent(go.transform);
		form.m_renderParticle = form.m_ptcSunshine.GetComponent<ParticleSystemRenderer>();
		form.m_renderParticle.material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));

		form.m_groupTitle = NewRect("Title", go.transform, 600, 300).gameObject;
		NewImage("Logo", form.m_groupTitle.transform, 600, 300);

		form.m_groupMainButton = NewRect("MainButtons", go.transform, 400, 500).gameObject;
		Transform buttons = form.m_groupMainButton.transform;
		// m_lstButton keeps this order: QuickStart, SelectLevel, Exit, Continue.
		form.m_lstButton = new List<Button> {
			NewButton("QuickStart", buttons, form, "OnClickQuickStart"),
			NewButton("SelectLevel", buttons, form, "OnClickSelectLevel"),
			NewButton("Exit", buttons, form, "OnClickExit"),
			NewButton("Continue", buttons, form, "OnClickContinue") };
		for (int i = 0; i < 3; i++)
			form.m_imgButtonLink[i] = NewImage("Link" + (i + 1), buttons, 20, 40);

		form.m_groupRateMore = NewRect("RateMore", go.transform, 400, 100).gameObject;
		form.m_lstButtonRateMore = new List<Button> {
			NewButton("MoreGames", form.m_groupRateMore.transform, form, "OnClickMoreGame"),
			NewButton("Rate", form.m_groupRateMore.transform, form, "OnClickRateGame") };

		// The PostMask is an empty Text. While it is active, Commands turns down every click on
		// the form.
		form.m_postMaskText = NewText("PostMask", go.transform, "");
		return form;
	}

	static PocketButtonContainer BuildPocketMenu(string name, int nDirection, string panel, string main, params string[] children)
	{
		// For example, ControlMenu (direction 1) puts its panel at (-220, -44) and every button at
		// (-44, -44).
		float fSide = nDirection == 0 ? 1 : -1;
		PocketButtonContainer menu = NewPrefab(name, 88, 88).AddComponent<PocketButtonContainer>();
		menu.m_nSpreadDirection = nDirection;
		NewImage(panel, menu.transform, 440, 88).transform.localPosition = new Vector3(fSide * 220, -44, 0);
		// Each child button and the main button are stacked on the same spot with no listener. The
		// main button is created last, so it is the last child.
		foreach (string child in children)
			NewButton(child, menu.transform, null, null).transform.localPosition = new Vector3(fSide * 44, -44, 0);
		NewButton(main, menu.transform, null, null).transform.localPosition = new Vector3(fSide * 44, -44, 0);
		return menu;
	}

	static StageListItem BuildStageListItem()
	{
		// One object carries the background Image, a Button, the StageListItem and its changer.
		// The icon Image is shared by the item and the changer through a chained assignment.
		Image bg = NewImage("StageListItem", m_prefabs, 640, 160);
		bg.gameObject.AddComponent<Button>();
		StageListItem item = bg.gameObject.AddComponent<StageListItem>();
		StageListItemChanger changer = bg.gameObject.AddComponent<StageListItemChanger>();
		item.m_listItemChanger = changer;
		changer.m_imgCategoryBg = bg;
		changer.m_sprCategoryBGNormal = NewPlaceholder("categoryNormal", 640, 160);
		changer.m_sprCategoryBGPressed = NewPlaceholder("categoryPressed", 640, 160);
		bg.sprite = changer.m_sprCategoryBGNormal;
		item.m_imgCateogryIcon = changer.m_imgCategoryIcon = NewImage("Icon", bg.transform, 128, 128);
		item.m_txtCategoryName = NewLabel("Name", bg.transform, "");
		changer.m_imgLevelIcon = NewImage("LevelIcon", bg.transform, 32, 32);
		item.m_txtLevel = NewLabel("Levels", bg.transform, "");
		changer.m_imgStarIcon = NewImage("StarIcon", bg.transform, 32, 32);
		item.m_txtStar = NewLabel("Stars", bg.transform, "");
		item.m_imgAward = NewImage("Award", bg.transform, 64, 64);
		return item;
	}

	static StageListPopup BuildStageListPopup()
	{
		GameObject go = NewPrefab("StageListPopup", 720, 1280);
		StageListPopup popup = go.AddComponent<StageListPopup>();
		popup.m_groupMain = NewRect("Main", go.transform, 720, 1280).gameObject;

		popup.m_groupStage = NewRect("StageGroup", popup.m_groupMain.transform, 720, 1100).gameObject;
		StageList stageList = NewRect("StageList", popup.m_groupStage.transform, 700, 1000).gameObject.AddComponent<StageList>();
		stageList.m_canvasGroup = stageList.gameObject.AddComponent<CanvasGroup>();
		stageList.m_mainGroup = NewRect("List", stageList.transform, 700, 1000).gameObject;
		stageList.m_scrollRect = NewScroll(stageList.m_mainGroup.transform, out stageList.m_viewport, out stageList.m_contents, out stageList.m_scrollBar);
		stageList.m_prefabHead = NewImage("StageListHead", m_prefabs, 700, 175);
		popup.m_stageList = stageList;

		popup.m_groupLevel = NewRect("LevelGroup", popup.m_groupMain.transform, 720, 1100).gameObject;
		LevelList levelList = NewRect("LevelList", popup.m_groupLevel.transform, 700, 1000).gameObject.AddComponent<LevelList>();
		levelList.m_scrollRect = NewScroll(levelList.transform, out levelList.m_viewport, out levelList.m_contents, out levelList.m_scrollBar);
		LevelListItem itemPrefab = BuildLevelListItem(m_prefabs);
		// The number of copies grows with the screen height: one per 150 units of height, plus
		// three.
		for (int i = 0; i < ScreenInfo.GetInstance().screenHeight / 150 + 3; i++)	// 화면을 채울 만큼
		{
			LevelListItem item = Object.Instantiate(itemPrefab);
			// Each copy is renamed to plain "LevelListItem", and m_prefab points it back at the
			// template kept under the holder.
			item.name = "LevelListItem";
			item.transform.SetParent(levelList.m_contents);
			item.m_prefab = itemPrefab;
		}
		popup.m_levelList = levelList;

		LevelListController controller = NewRect("LevelListController", popup.m_groupLevel.transform, 700, 100).gameObject.AddComponent<LevelListController>();
		controller.m_canvasGroup = controller.gameObject.AddComponent<CanvasGroup>();
		// The three filters share one ToggleGroup, and only "All" starts on. With the default
		// index of -1, each filter's handler receives the toggle itself.
		ToggleGroup filters = controller.gameObject.AddComponent<ToggleGroup>();
		NewButton("Stages", controller.transform, controller, "OnClickStage");
		NewToggle("All", controller.transform, controller, "OnClickAll", filters, -1, true);
		NewToggle("Played", controller.transform, controller, "OnClickPlayed", filters);
		NewToggle("UnPlayed", controller.transform, controller, "OnClickUnPlayed", filters);
		popup.m_levelListController = controller;

		popup.m_groupButton = NewRect("Buttons", go.transform, 720, 100).gameObject;
		popup.m_btnBack = NewButton("Back", popup.m_groupButton.transform, popup, "OnClickBack");
		NewButton("MoreGames", popup.m_groupButton.transform, popup, "OnClickMoreGame");
		popup.m_postMaskText = NewText("PostMask", go.transform, "");
		return popup;
	}

	static LevelListItem BuildLevelListItem(Transform parent)
	{
		Image bg = NewImage("LevelListItem", parent, 600, 140);
		bg.gameObject.AddComponent<Button>();
		LevelListItem item = bg.gameObject.AddComponent<LevelListItem>();
		LevelListItemChanger changer = bg.gameObject.AddComponent<LevelListItemChanger>();
		item.m_imgMinimap = NewImage("Minimap", bg.transform, 61, 100);
		item.m_txtLevel = changer.m_txtLevel = NewText("Level", bg.transform, "");
		item.m_txtLevelInfo = changer.m_txtInfo = NewText("Info", bg.transform, "");
		item.m_txtBestTime = changer.m_txtTime = NewText("BestTime", bg.transform, "");
		item.m_groupStar = NewRect("Stars", bg.transform, 120, 40).gameObject;
		for (int i = 0; i < 3; i++)
			item.m_imgStars[i] = NewImage("Star" + (i + 1), item.m_groupStar.transform, 32, 32);
		item.m_lstImages = new List<Image> { bg, item.m_imgMinimap, item.m_imgStars[0], item.m_imgStars[1], item.m_imgStars[2] };
		item.m_lstText = new List<Text> { item.m_txtLevel, item.m_txtLevelInfo, item.m_txtBestTime };
		return item;
	}

	static OptionPopup BuildOptionPopup()
	{
		GameObject go = NewPrefab("OptionPopup", 720, 1280);
		OptionPopup popup = go.AddComponent<OptionPopup>();
		popup.m_canvasGroup = go.AddComponent<CanvasGroup>();
		RectTransform main = NewRect("Main", go.transform, 720, 1180);
		// Only the top offset changes, to -100; the x part of offsetMax is kept.
		main.offsetMax = new Vector2(main.offsetMax.x, -100);
		popup.m_groupMain = main.gameObject;

		// Each slider passes itself to its handler.
		popup.m_bgmControl = NewSlider("Music", main, popup, "OnBGMSlideChanged");
		popup.m_efmControl = NewSlider("Effects", main, popup, "OnEFMSlideChanged");
		popup.m_brightnessControl = NewSlider("Brightness", main, popup, "OnBrightnessChanged");
		popup.m_autoZoomInControl = NewToggle("AutoZoom", main, popup, "OnAutoZoomInChanged", null);
		popup.m_highlightControl = NewToggle("DefaultHighlight", main, popup, "OnDefaultTileHighlightChanged", null);
		popup.m_useMatchAnimation = NewToggle("MatchAnimation", main, popup, "OnTileMatchChanged", null);
		popup.m_autoReshuffleControl = NewToggle("AutoReshuffle", main, popup, "OnAutoReshuffleChanged", null);
		popup.m_showGageControl = NewToggle("ShowGauge", main, popup, "OnShowGageChanged", null);
		popup.m_showPairCountControl = NewToggle("ShowPairs", main, popup, "OnShowPairCount", null);
		popup.m_showTimeControl = NewToggle("ShowTime", main, popup, "OnShowTime", null);

		popup.m_groupBackgroundArts = NewRect("Backgrounds", main, 700, 200).gameObject;
		ToggleGroup backgrounds = popup.m_groupBackgroundArts.AddComponent<ToggleGroup>();
		// The range is inclusive, so there are BackgroundCount + 1 toggles: index 0 is
		// RandomBackground, and 1 upward are Background1, Background2 and so on. Each index is
		// passed to the handler. Only index 0 starts on, and each toggle sits under its own art
		// image.
		for (int i = 0; i <= GameOption.BackgroundCount; i++)
		{
			string name = i == 0 ? "RandomBackground" : "Background" + i;
			Image art = NewImage(name + "Art", popup.m_groupBackgroundArts.transform, 80, 120);
			NewToggle(name, art.transform, popup, "OnBackgroundArtChanged", backgrounds, i, i == 0);
		}

		popup.m_groupTileArts = NewRect("TileSets", main, 700, 200).gameObject;
		ToggleGroup tiles = popup.m_groupTileArts.AddComponent<ToggleGroup>();
		// The tile sets follow the same numbering, but the toggles sit directly in the group with
		// no art image.
		for (int i = 0; i <= GameOption.TileSetCount; i++)
			NewToggle(i == 0 ? "RandomTiles" : "Tiles" + i, popup.m_groupTileArts.transform, popup, "OnTileArtChanged", tiles, i, i == 0);

		popup.m_groupGameReset = NewRect("ResetGroup", main, 700, 100).gameObject;
		NewButton("ResetRecords", popup.m_groupGameReset.transform, popup, "OnClickGameReset");

		popup.m_groupButton = NewRect("Buttons", go.transform, 720, 100).gameObject;
		NewButton("Back", popup.m_groupButton.transform, popup, "OnClickBack");
		NewButton("MoreGames", popup.m_groupButton.transform, popup, "OnClickMoreGame");
		popup.m_postMask = NewText("PostMask", go.transform, "");
		return popup;
	}

	static ResultPopup BuildResultPopup()
	{
		GameObject go = NewPrefab("ResultPopup", 720, 1280);
		ResultPopup popup = go.AddComponent<ResultPopup>();
		popup.m_canvasGroup = go.AddComponent<CanvasGroup>();
		popup.m_imgBG = NewImage("Panel", go.transform, 640, 900);
		popup.m_groupStar = NewRect("Stars", go.transform, 400, 120).gameObject;
		for (int i = 0; i < 3; i++)
			popup.m_imgStars[i] = NewImage("Star" + (i + 1), popup.m_groupStar.transform, 100, 100);
		// The five labels are created inactive and added to m_lstEmotion in this order, so a list
		// index picks one of them.
		string[] emotions = { "Cleared", "Good", "Great", "Excellent", "Perfect" };
		foreach (string emotion in emotions)
		{
			TextMeshProUGUI text = NewLabel(emotion, go.transform, emotion + "!");
			text.gameObject.SetActive(false);
			popup.m_lstEmotion.Add(text);
		}
		popup.m_imgScore = NewImage("ScorePanel", go.transform, 400, 100);
		popup.m_txtScore = NewText("Score", popup.m_imgScore.transform, "");
		popup.m_groupStatus = NewRect("Status", go.transform, 600, 200).gameObject;
		popup.m_txtTime = NewText("Time", popup.m_groupStatus.transform, "");
		popup.m_txtShuffle = NewText("Shuffles", popup.m_groupStatus.transform, "");
		popup.m_txtHint = NewText("Hints", popup.m_groupStatus.transform, "");
		popup.m_txtUndo = NewText("Undos", popup.m_groupStatus.transform, "");
		popup.m_imgNewRecord = NewImage("NewRecord", go.transform, 200, 80);
		popup.m_groupButtons = NewRect("Buttons", go.transform, 600, 100).gameObject;
		NewButton("Restart", popup.m_groupButtons.transform, popup, "OnClickRestartGame");
		NewButton("NextGame", popup.m_groupButtons.transform, popup, "OnClickNextGame");
		NewButton("LevelList", popup.m_groupButtons.transform, popup, "OnClickLayout");
		return popup;
	}

	// 부품 만들기

	static GameObject NewPrefab(string name, float w, float h)
	{
		return NewRect(name, m_prefabs, w, h).gameObject;
	}

	static RectTransform NewRect(string name, Transform parent, float w, float h)
	{
		// sizeDelta sets the width and height.
		RectTransform rt = NewNode(name, parent).GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(w, h);
		return rt;
	}

	static Image NewImage(string name, Transform parent, float w, float h)
	{
		return NewRect(name, parent, w, h).gameObject.AddComponent<Image>();
	}

	static TextMeshProUGUI NewLabel(string name, Transform parent, string text)
	{
		TextMeshProUGUI label = NewRect(name, parent, 300, 60).gameObject.AddComponent<TextMeshProUGUI>();
		label.text = text;
		return label;
	}

	static Text NewText(string name, Transform parent, string text)
	{
		Text label = NewRect(name, parent, 300, 60).gameObject.AddComponent<Text>();
		label.text = text;
		return label;
	}

	static ScrollRect NewScroll(Transform parent, out RectTransform viewport, out RectTransform contents, out Scrollbar bar)
	{
		// A ScrollRect_fix is added, and it is returned as a ScrollRect.
		ScrollRect scroll = NewRect("ScrollView", parent, 700, 1000).gameObject.AddComponent<ScrollRect_fix>();
		viewport = NewRect("Viewport", scroll.transform, 700, 1000);
		viewport.localPosition = new Vector3(-350, 500, 0);	// 뷰포트의 기준점은 왼쪽 위: 목록은 거기서 아래로 쌓인다
		// Contents starts with zero height.
		contents = NewRect("Contents", viewport, 700, 0);
		bar = NewRect("Scrollbar", scroll.transform, 20, 1000).gameObject.AddComponent<Scrollbar>();
		return scroll;
	}

	static GameObject NewNode(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		return go;
	}

	static SpriteRenderer NewSprite(string name, Transform parent, Sprite sprite)
	{
		SpriteRenderer renderer = NewNode(name, parent).AddComponent<SpriteRenderer>();
		renderer.sprite = sprite;
		return renderer;
	}

	static Sprite NewPlaceholder(string name, int w, int h)
	{
		// A blank w x h texture is used in full, with a centre pivot and 1 pixel per unit, so one
		// texture pixel spans one world unit.
		Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(w, h), new UnityEngine.Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 1, 0, SpriteMeshType.Tight);
		sprite.name = name;
		return sprite;
	}

	static ParticleSystem NewParticle(string name, bool bDestroyWhenDone)
	{
		GameObject go = NewNode(name, m_prefabs);
		ParticleSystem particle = go.AddComponent<ParticleSystem>();
		if (bDestroyWhenDone)
			go.AddComponent<DestroyParticle>();
		return particle;
	}

	static Button NewButton(string name, Transform parent, MonoBehaviour form, string method)
	{
		Image image = NewImage(name, parent, 88, 88);
		// The child label is named name + "Text" and shows name. A listener is stored only when a
		// form is given.
		Button button = image.gameObject.AddComponent<Button>();
		NewLabel(name + "Text", image.transform, name);
		if (form != null)
			button.onClick.AddPersistentListener(form, method);
		return button;
	}

	static Toggle NewToggle(string name, Transform parent, MonoBehaviour form, string method, ToggleGroup group, int nIndex = -1, bool bOn = false)
	{
		Image image = NewImage(name, parent, 60, 60);
		Toggle toggle = image.gameObject.AddComponent<Toggle>();
		toggle.group = group;
		// isOn is set before any listener is added, so setting the initial state reaches no
		// handler from this assignment.
		toggle.isOn = bOn;
		// An index of 0 or more is passed to the handler as its argument; otherwise the handler
		// receives the toggle itself. The group may be null.
		if (nIndex >= 0)
			toggle.onValueChanged.AddPersistentListener(form, method, nIndex);
		else
			toggle.onValueChanged.AddPersistentListener(form, method, toggle);
		return toggle;
	}

	static Slider NewSlider(string name, Transform parent, MonoBehaviour form, string method)
	{
		Slider slider = NewRect(name, parent, 400, 40).gameObject.AddComponent<Slider>();
		// The handler receives the slider itself.
		slider.onValueChanged.AddPersistentListener(form, method, slider);
		return slider;
	}
}

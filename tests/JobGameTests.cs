/*
 * Jobs 7-18 of JOBS.md (the game screen), played from the title by clicks and touches, and the
 * helpers the job tests share: run commands, read the tiles "show" prints, match pairs by touch,
 * and continue a running game written as the game saves it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;

public class ShownTile
{
	public string Type, Sprite;
	public float R, G, X, Y;
}

public static class Jobs
{
	// Runs the commands; a click or touch that finds nothing to act on fails the test.
	public static void Do(this Commands c, params string[] lines)
	{
		foreach (string line in lines)
			Assert.Equal("", c.Run(line));
	}

	// The tiles on the board as "show" prints them: type, sprite, colour and screen position.
	public static List<ShownTile> Tiles(this Commands c)
	{
		return Regex.Matches(c.Run("show"), @"^  (\S+) color (\S+) (\S+) \S+ \S+ at (\S+) (\S+)$", RegexOptions.Multiline)
			.Select(m => new ShownTile { Type = Kind(m.Groups[1].Value), Sprite = m.Groups[1].Value, R = F(m.Groups[2]), G = F(m.Groups[3]), X = F(m.Groups[4]), Y = F(m.Groups[5]) }).ToList();
	}

	// Sprites 35-38 are the four seasons and 39-42 the four flowers: two types, not eight.
	static string Kind(string sprite)
	{
		int n = int.Parse(sprite.Substring(4));
		return "tile" + (n < 35 ? n : n < 39 ? 35 : 36);
	}

	static float F(Group g) { return float.Parse(g.Value, CultureInfo.InvariantCulture); }

	// The text "show" prints for a control, null when it is not on the screen.
	public static string Text(this Commands c, string name)
	{
		Match m = Regex.Match(c.Run("show"), @"\b" + Regex.Escape(name) + " \"([^\"]*)\"");
		return m.Success ? m.Groups[1].Value : null;
	}

	public static void Touch(this Commands c, ShownTile tile)
	{
		c.Run(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", tile.X, tile.Y));
	}

	// The k-th tile of a type from the left.
	public static ShownTile Nth(this List<ShownTile> tiles, int nType, int k)
	{
		return tiles.Where(t => t.Type == "tile" + nType).OrderBy(t => t.X).ElementAt(k);
	}

	public static float Gauge()
	{
		return FormManager.GetInstance().GetComponentInChildren<StarGageControl>(true).m_sliderScore.fillAmount;
	}

	// A new game from the title (the first level without a score), waited until play starts.
	public static Commands NewGame()
	{
		Commands c = TestScene.Start();
		c.Do("click QuickStart", "wait 6");
		return c;
	}

	// Touches pairs of one type until a pair is matched; false when none could be.
	public static bool MatchPair(this Commands c)
	{
		List<ShownTile> tiles = c.Tiles();
		for (int i = 0; i < tiles.Count; i++)
			for (int j = i + 1; j < tiles.Count; j++)
				if (tiles[i].Type == tiles[j].Type)
				{
					c.Touch(tiles[i]);
					c.Touch(tiles[j]);
					c.Run("wait 1.5");
					if (c.Tiles().Count < tiles.Count)
						return true;
				}
		return false;
	}

	// Matches pairs until the board is empty; a no-more-move popup is answered with Shuffle.
	public static void ClearBoard(this Commands c)
	{
		for (int n = 0; n < 100 && c.Tiles().Count > 0; n++)
		{
			if (TestScene.Top is NoMoreMovePopup)
				c.Do("click Shuffle", "wait 4");
			else if (!c.MatchPair())
				c.Do("wait 2");
		}
	}

	// Saves a running game of the given tiles (x, y, layer, type for each; gauge at half) into the
	// save folder as the game saves one, starts the program again and continues it from the title.
	public static Commands Continue(int nCategory, int nLevel, params int[] tiles)
	{
		BoardData data = new BoardData();
		data.categoryIndex = nCategory;
		data.levelIndex = nLevel;
		data.tileHighlightOn = false;
		data.IncreaseGageRatio(-0.5f);
		data.m_layoutData = GameDB.GetInstance().GetLayout(nCategory, nLevel);
		data.m_tileDataArray = new MahjongTile.TileData[tiles.Length / 4];
		for (int i = 0; i < tiles.Length / 4; i++)
			data.m_tileDataArray[i] = new MahjongTile.TileData(tiles[i * 4], tiles[i * 4 + 1], tiles[i * 4 + 2], tiles[i * 4 + 3], false);
		Directory.CreateDirectory(TestScene.SaveDir);
		using (FileStream file = File.Create(Path.Combine(TestScene.SaveDir, "instantsavefile.dat")))
			new BinaryFormatter().Serialize(file, data);

		Commands c = TestScene.Start(keepSaves: true);
		c.Do("click Continue", "wait 6");
		return c;
	}
}

public class JobGameTests
{
	[Fact]
	public void Job07_BoardBuild_FliesInCentredWithGaugePairsAndTime()
	{
		Commands c = TestScene.Start();
		c.Do("click QuickStart", "wait 2.2");
		List<ShownTile> flying = c.Tiles();
		c.Do("wait 4");
		List<ShownTile> tiles = c.Tiles();

		Assert.Equal(12, tiles.Count);	// the first level
		Assert.All(tiles.GroupBy(t => t.Type), g => Assert.Equal(2, g.Count()));
		Assert.Contains(flying, f => !tiles.Any(t => t.X == f.X && t.Y == f.Y));
		Assert.InRange((tiles.Min(t => t.X) + tiles.Max(t => t.X)) / 2, 345, 375);
		Assert.InRange((tiles.Min(t => t.Y) + tiles.Max(t => t.Y)) / 2, 625, 655);
		Assert.Equal("00:00", c.Text("Time"));
		Assert.Contains("StarGauge", c.Run("show"));
		// open: the upper layer (brighter) and the ends of the rows; a pair is a type open twice
		float fLeft = tiles.Min(t => t.X), fRight = tiles.Max(t => t.X);
		int nPairs = tiles.Where(t => t.R == 1f || t.X == fLeft || t.X == fRight).GroupBy(t => t.Type).Count(g => g.Count() == 2);
		Assert.Equal(nPairs.ToString(), c.Text("Pairs"));
	}

	// Two open A (type 1) on a row with a closed C (3) between them, another open C, and two B (2)
	// stacked so that only the upper one is open.
	static readonly int[] BoardP = { 0, 0, 0, 1, 2, 0, 0, 3, 4, 0, 0, 1, 8, 0, 0, 2, 8, 0, 1, 2, 12, 0, 0, 3 };

	[Fact]
	public void Job08_Play_PickSwitchShakeMatchSaveAndAutoMatchLast()
	{
		TestScene.Reset();
		Commands c = Jobs.Continue(0, 0, BoardP);
		List<ShownTile> t = c.Tiles();
		Assert.Equal("1", c.Text("Pairs"));

		c.Touch(t.Nth(1, 0));
		c.Do("wait 0.5");
		Assert.True(c.Tiles().Nth(1, 0).R < c.Tiles().Nth(1, 0).G);	// picked: tinted
		c.Touch(t.Nth(3, 1));
		c.Do("wait 0.5");
		Assert.Equal(c.Tiles().Nth(1, 0).R, c.Tiles().Nth(1, 0).G);
		Assert.True(c.Tiles().Nth(3, 1).R < c.Tiles().Nth(3, 1).G);	// the pick moved
		c.Touch(t.Nth(3, 0));
		c.Do("wait 0.2");
		Assert.True(c.Tiles().Nth(3, 0).G < c.Tiles().Nth(3, 0).R);	// closed: shakes red
		c.Do("wait 0.5");

		float fGauge = Jobs.Gauge();
		c.Touch(t.Nth(1, 0));
		c.Touch(t.Nth(1, 1));
		c.Do("wait 2");
		Assert.Equal(4, c.Tiles().Count);
		Assert.True(c.Tiles().Nth(3, 0).X < t.Nth(3, 0).X - 5);	// the camera follows the board's centre
		Assert.Equal("1", c.Text("Pairs"));
		Assert.True(Jobs.Gauge() > fGauge);
		using (FileStream file = File.OpenRead(Path.Combine(TestScene.SaveDir, "instantsavefile.dat")))
			Assert.Equal(4, ((BoardData)new BinaryFormatter().Deserialize(file)).m_tileDataArray.Count(d => !d.m_bDead));

		t = c.Tiles();
		c.Touch(t.Nth(3, 0));
		c.Touch(t.Nth(3, 1));
		c.Do("wait 4");	// the stacked B are left, one open: matched by themselves
		Assert.Empty(c.Tiles());
	}

	[Fact]
	public void Job09_Highlight_DarkensClosedTilesAndDrainsFaster()
	{
		Commands c = Jobs.NewGame();
		Assert.True(c.MatchPair());	// the clock runs from the first match
		float fGauge = Jobs.Gauge();
		c.Do("wait 10");
		float fDrainOff = fGauge - Jobs.Gauge();

		c.Do("click Highlight", "wait 1");
		List<ShownTile> tiles = c.Tiles();
		Assert.Contains(tiles, t => t.G == 0.5f);	// closed (a pick tints red and blue only)
		Assert.Contains(tiles, t => t.G == 1f);
		Assert.DoesNotContain(tiles, t => t.G != 0.5f && t.G != 1f);
		fGauge = Jobs.Gauge();
		c.Do("wait 10");
		Assert.True(fGauge - Jobs.Gauge() > fDrainOff * 1.3f);
	}

	[Fact]
	public void Job10_Hint_BouncesAnOpenPairAndCostsGauge()
	{
		Commands c = Jobs.NewGame();
		List<ShownTile> before = c.Tiles();
		c.Do("click Control", "wait 1", "click Hint", "wait 0.3");
		List<ShownTile> after = c.Tiles();
		List<ShownTile> raised = after.Where((t, i) => t.Y > before[i].Y + 5).ToList();
		Assert.Equal(2, raised.Count);
		Assert.Equal(raised[0].Type, raised[1].Type);
		Assert.Equal(0.95f, Jobs.Gauge(), 3);
	}

	[Fact]
	public void Job11_Shuffle_SamePlacesOtherTilesAndCostsGauge()
	{
		Commands c = Jobs.NewGame();
		Assert.True(c.MatchPair());	// the clock runs from the first match
		List<ShownTile> before = c.Tiles();
		c.Do("click Control", "wait 1");
		float fGauge = Jobs.Gauge();
		c.Do("click Shuffle", "wait 0.5");
		Assert.Contains(c.Tiles(), t => !before.Any(b => b.X == t.X && b.Y == t.Y));	// moving
		c.Do("wait 3");
		List<ShownTile> after = c.Tiles();
		Assert.Equal(before.Count, after.Count);
		float dx = after.Average(t => t.X) - before.Average(b => b.X), dy = after.Average(t => t.Y) - before.Average(b => b.Y);	// the camera still follows the first match
		Assert.All(after, t => Assert.Contains(before, b => System.Math.Abs(b.X + dx - t.X) <= 1 && System.Math.Abs(b.Y + dy - t.Y) <= 1));
		Assert.Contains(after, t => !before.Any(b => b.Type == t.Type && System.Math.Abs(b.X + dx - t.X) <= 1 && System.Math.Abs(b.Y + dy - t.Y) <= 1));
		Assert.InRange(fGauge - Jobs.Gauge(), 0.2f, 0.25f);	// the penalty, then the drain
		c.Do("click Control", "wait 1");	// the menu closes: the time shows again
		string time = c.Text("Time");
		c.Do("wait 2");
		Assert.NotEqual(time, c.Text("Time"));	// the clock runs on after the shuffle
	}

	[Fact]
	public void Job12_Undo_PutsTheLastPairBack()
	{
		Commands c = Jobs.NewGame();
		List<string> types = c.Tiles().Select(t => t.Type).OrderBy(s => s).ToList();
		Assert.True(c.MatchPair());
		Assert.Equal(10, c.Tiles().Count);
		c.Do("click Control", "wait 1", "click Undo", "wait 3");
		Assert.Equal(types, c.Tiles().Select(t => t.Type).OrderBy(s => s).ToList());
	}

	[Fact]
	public void Job13_Restart_BoardLeavesAndAFullBoardComesIn()
	{
		Commands c = Jobs.NewGame();
		Assert.True(c.MatchPair());
		List<ShownTile> before = c.Tiles();
		c.Do("click Control", "wait 1", "click Restart", "wait 0.8");
		Assert.Contains(c.Tiles(), t => !before.Any(b => b.X == t.X && b.Y == t.Y));
		c.Do("wait 6");
		Assert.Equal(12, c.Tiles().Count);
		Assert.Equal(1f, Jobs.Gauge());
		Assert.IsType<GameForm>(TestScene.Top);
	}

	[Fact]
	public void Job14_GameMenu_LevelListOptionsHelpAndMainMenu()
	{
		Commands c = Jobs.NewGame();
		c.Do("click Menu", "wait 1", "click LevelList", "wait 2");
		Assert.IsType<StageListPopup>(TestScene.Top);
		c.Do("back", "wait 2");
		Assert.IsType<GameForm>(TestScene.Top);
		c.Do("click Options", "wait 2");	// the menu stays open
		Assert.IsType<OptionPopup>(TestScene.Top);
		c.Do("back", "wait 2", "click Help", "wait 1");
		Assert.IsType<HelpPopup>(TestScene.Top);
		c.Do("back", "wait 2", "click MainMenu", "wait 3");
		Assert.IsType<TitleForm>(TestScene.Top);
		Assert.Contains("Continue", c.Run("show"));
	}

	// After the A pair, only the stacked C on B and B on C are open: no move.
	static readonly int[] BoardN = { 0, 0, 0, 2, 0, 0, 1, 3, 4, 0, 0, 3, 4, 0, 1, 2, 8, 0, 0, 1, 12, 0, 0, 1 };

	[Fact]
	public void Job15_NoMoreMoves_PopupOrAutoReshuffle()
	{
		Commands c = TestScene.Start();	// the last level has pictures on two pairs: play can get stuck
		c.Do("click SelectLevel", "wait 2", "click StageListItem#2", "wait 2", "click LevelListItem#1", "wait 6");
		Assert.Contains(c.Tiles().GroupBy(t => t.Type), g => g.Count() == 4);

		TestScene.Reset();
		c = Jobs.Continue(0, 0, BoardN);
		c.Touch(c.Tiles().Nth(1, 0));
		c.Touch(c.Tiles().Nth(1, 1));
		c.Do("wait 3");
		Assert.IsType<NoMoreMovePopup>(TestScene.Top);
		Assert.Contains("No More Move!", c.Run("show"));
		c.Do("back", "wait 4");	// the back key shuffles
		Assert.IsType<GameForm>(TestScene.Top);
		Assert.NotEqual("0", c.Text("Pairs"));

		TestScene.Reset();
		c = Jobs.Continue(0, 0, BoardN);
		c.Do("click Menu", "wait 1", "click Options", "wait 2", "click AutoReshuffle", "click Back", "wait 1");
		c.Touch(c.Tiles().Nth(1, 0));
		c.Touch(c.Tiles().Nth(1, 1));
		c.Do("wait 2");
		Assert.IsType<GameForm>(TestScene.Top);
		Assert.Equal("No More Move!", c.Text("Text"));
		c.Do("wait 4");
		Assert.NotEqual("0", c.Text("Pairs"));
	}

	[Fact]
	public void Job16_Clear_ResultSavedAndNextGame()
	{
		Commands c = Jobs.NewGame();
		c.ClearBoard();
		c.Do("wait 6");
		Assert.IsType<ResultPopup>(TestScene.Top);
		string show = c.Run("show");
		Assert.Matches("Score \"[1-9][0-9]*\"", show);
		Assert.Matches("Time \"[0-9]+:[0-9]+\"", show);
		Assert.Contains("Star1", show);
		Assert.DoesNotContain("NewRecord", show);
		Assert.True(File.Exists(Path.Combine(TestScene.SaveDir, "Basic.sav")));
		c.Do("click NextGame", "wait 6");
		Assert.Equal(24, c.Tiles().Count);	// the next level

		// after the last level of a category: a new record, then the next category
		TestScene.Reset();
		BoardData poor = new BoardData();
		poor.levelIndex = 2;
		poor.IncreaseGageRatio(-1f);
		poor.IncreaseClearTime(1000f);
		c = Jobs.Continue(0, 2, 0, 0, 0, 5, 2, 0, 0, 5);
		PlayerInfo.GetInstance().AddScoreData(0, new ScoreData(poor));
		c.Touch(c.Tiles()[0]);
		c.Touch(c.Tiles()[1]);
		c.Do("wait 8");
		Assert.Contains("NewRecord", c.Run("show"));
		c.Do("click NextGame", "wait 6");
		Assert.Equal(40, c.Tiles().Count);
	}

	// Clears a one-pair game again and again until the review popup follows the result (one in
	// three after two levels have a score).
	static Commands ReviewPopup()
	{
		for (int n = 0; n < 40; n++)
		{
			Commands c = Jobs.Continue(1, 2, 0, 0, 0, 5, 2, 0, 0, 5);
			PlayerInfo.GetInstance().AddScoreData(0, new ScoreData(new BoardData()));
			UnityEngine.Random.InitState(n);	// the game seeds by the second: vary the draw
			c.Touch(c.Tiles()[0]);
			c.Touch(c.Tiles()[1]);
			c.Do("wait 8");
			if (TestScene.Top is ReviewPopup)
				return c;
		}
		throw new Xunit.Sdk.XunitException("no review popup");
	}

	[Fact]
	public void Job17_ReviewPopup_LaterNoAndYes()
	{
		TestScene.Reset();
		Commands c = ReviewPopup();
		c.Do("click Later", "wait 2");
		Assert.IsType<ResultPopup>(TestScene.Top);
		string social = Path.Combine(TestScene.SaveDir, "social.sav");
		Assert.False(File.Exists(social));

		c = ReviewPopup();
		c.Do("click No", "wait 2");
		TestScene.Start(keepSaves: true);
		Assert.True(SocialManager.GetInstance().userConnectReviewPage);

		File.Delete(social);
		c = ReviewPopup();
		Assert.Contains("OpenURL: market://details", Parts.Output(() => c.Do("click Yes", "wait 2")));
		Assert.True(File.Exists(social));
	}

	[Fact]
	public void Job18_Pause_BackKeyOrResumeOpensPausePopup()
	{
		Commands c = Jobs.NewGame();
		c.Do("back", "wait 1");
		Assert.IsType<PausePopup>(TestScene.Top);
		c.Do("click Resume", "wait 1");
		Assert.IsType<GameForm>(TestScene.Top);
		c.Do("pause", "resume", "wait 1");
		Assert.IsType<PausePopup>(TestScene.Top);
		c.Do("click LevelList", "wait 2");
		Assert.IsType<StageListPopup>(TestScene.Top);
		c.Do("back", "wait 2", "back", "wait 1", "click Restart", "wait 6");
		Assert.Equal(12, c.Tiles().Count);
		c.Do("back", "wait 1", "click MainMenu", "wait 3");
		Assert.IsType<TitleForm>(TestScene.Top);
	}
}

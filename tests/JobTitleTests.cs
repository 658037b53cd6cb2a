/*
 * Jobs 1-6 of JOBS.md: the title screen, driven from the program's start by clicks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

public class JobTitleTests
{
	[Fact]
	public void Job01_TitleOpen_AnimatesInWithMusicAndContinueOnlyWithASavedGame()
	{
		Commands c = TestScene.Start(waitSeconds: 0.5f);
		Assert.IsType<TitleForm>(TestScene.Top);
		Image quickStart = FormManager.GetInstance().GetComponentsInChildren<Button>().First(b => b.name == "QuickStart").GetComponent<Image>();
		Assert.True(quickStart.color.a < 0.5f);	// still fading in
		c.Do("wait 3");
		Assert.Equal(1f, quickStart.color.a);
		Assert.True(Parts.Source(SoundIndex.BackgroundMusic).isPlaying);
		Assert.DoesNotContain("Continue", c.Run("show"));

		c.Do("click QuickStart", "wait 6");	// a new game is saved
		c = TestScene.Start(keepSaves: true);
		Assert.Contains("Continue", c.Run("show"));
	}

	[Fact]
	public void Job02_QuickStart_DropsTheSavedGameAndStartsTheFirstUnplayedLevel()
	{
		Commands c = Jobs.NewGame();
		Assert.True(c.MatchPair());	// saved with 10 tiles
		c.Do("click Menu", "wait 1", "click MainMenu", "wait 3");
		PlayerInfo.GetInstance().AddScoreData(0, new ScoreData(new BoardData()));	// the first level has a score
		c.Do("click QuickStart", "wait 6");
		Assert.Equal(24, c.Tiles().Count);	// the second level, new
	}

	[Fact]
	public void Job03_Continue_RestoresTheSavedGame()
	{
		Commands c = Jobs.NewGame();
		c.Do("click Highlight");
		Assert.True(c.MatchPair());
		c.Do("wait 5");
		Assert.True(c.MatchPair());	// saved with 8 tiles, highlight and a running clock
		List<ShownTile> before = c.Tiles();
		string art = Parts.TileArt();
		float fGauge = Jobs.Gauge();
		TimeSpan time = TimeSpan.Parse("00:" + c.Text("Time"));

		c = TestScene.Start(keepSaves: true);
		c.Do("click Continue", "wait 6");
		List<ShownTile> after = c.Tiles();
		Assert.Equal(Shape(before), Shape(after));
		Assert.Contains("Highlight [on]", c.Run("show"));
		Assert.Equal(art, Parts.TileArt());
		Assert.InRange(Jobs.Gauge(), fGauge - 0.05f, fGauge);
		Assert.InRange(TimeSpan.Parse("00:" + c.Text("Time")) - time, TimeSpan.Zero, TimeSpan.FromSeconds(5));
	}

	// Pictures (each season and flower its own), shading (green: a pick tints red and blue only) and
	// places from the board's corner.
	static string Shape(List<ShownTile> tiles)
	{
		float x = tiles.Min(t => t.X), y = tiles.Min(t => t.Y);
		return string.Join(",", tiles.Select(t => t.Sprite + " " + t.G + " " + (t.X - x) + " " + (t.Y - y)).OrderBy(s => s));
	}

	// The level list entry showing the level number, as a control name for "click".
	static string LevelItem(Commands c, int nLevel)
	{
		Match m = Regex.Match(c.Run("show"), @"(LevelListItem(#\d+)?) \[button\]\s+Minimap\S*\s+Level\S* """ + nLevel + "\"");
		return m.Groups[1].Value;
	}

	[Fact]
	public void Job04_SelectLevel_StagesLevelsFiltersAndPick()
	{
		Commands c = TestScene.Start();
		BoardData played = new BoardData();
		played.levelIndex = 1;
		played.IncreaseClearTime(75);
		PlayerInfo.GetInstance().AddScoreData(0, new ScoreData(played));	// the second level, three stars
		c.Do("click SelectLevel", "wait 2", "click Back", "wait 2");
		Assert.IsType<TitleForm>(TestScene.Top);

		c.Do("click SelectLevel", "wait 2");
		Assert.Equal("Basic", c.Text("Name#1"));
		Assert.Equal("1/3", c.Text("Levels#1"));
		Assert.Equal("3/9", c.Text("Stars#1"));
		c.Do("click StageListItem#1", "wait 2");
		Assert.Equal(3, Regex.Matches(c.Run("show"), "LevelListItem").Count);
		Assert.Matches(@"Level\S* ""2""\s+Info\S* ""24 Tiles 2 Layers""\s+BestTime\S* ""01:15""", c.Run("show"));
		c.Do("click Played", "wait 2");
		Assert.Equal("LevelListItem", LevelItem(c, 2));
		c.Do("click UnPlayed", "wait 2");
		Assert.Equal("", LevelItem(c, 2));
		Assert.NotEqual("", LevelItem(c, 1));
		c.Do("click Stages", "wait 2", "click StageListItem#2", "wait 2", "click Stages", "wait 2", "click Back", "wait 2");
		Assert.Equal(0, GameDB.GetInstance().playingCategory);	// back keeps the stage it opened with
		c.Do("click SelectLevel", "wait 2", "click StageListItem#2", "wait 2");
		c.Do("click " + LevelItem(c, 2), "wait 6");
		Assert.IsType<GameForm>(TestScene.Top);
		Assert.Equal(50, c.Tiles().Count);	// the second pyramid
	}

	[Fact]
	public void Job05_MoreGamesAndRate_OpenTheStoreAndRateIsRemembered()
	{
		Commands c = TestScene.Start();
		string output = Parts.Output(() => c.Do("click MoreGames", "click Rate"));
		Assert.Contains("OpenURL: market://search", output);
		Assert.Contains("OpenURL: market://details", output);
		TestScene.Start(keepSaves: true);
		Assert.True(SocialManager.GetInstance().userConnectReviewPage);
	}

	[Fact]
	public void Job06_ExitOrBackKey_EndsTheProcess()
	{
		string host = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../host/bin/Debug/net10.0/Host.dll"));
		foreach (string command in new[] { "click Exit", "back" })
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + host + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.Environment["GAME_SAVE_DIR"] = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			using (Process process = Process.Start(info))
			{
				process.StandardInput.WriteLine("wait 3");
				process.StandardInput.WriteLine(command);
				process.StandardInput.Flush();	// and left open: the end of input does not end it
				bool bEnded = process.WaitForExit(30000);
				if (!bEnded)
					process.Kill();
				Assert.True(bEnded);
				Assert.Contains("> " + command, process.StandardOutput.ReadToEnd());
				Assert.Equal(137, process.ExitCode);	// killed
			}
		}
	}
}

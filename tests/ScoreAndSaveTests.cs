/*
 * The gauge of a board (its bounds, what costs nothing, what a match gives back), its stars and score;
 * the best results kept per level; the level that comes next after the last level.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks BoardData's gauge, star and score arithmetic directly, and PlayerInfo's kept records
/// through a started scene and its save file.
/// </summary>
public class ScoreAndSaveTests
{
	static ScoreData Score(int nLevel, float fGage, float fTime)
	{
		BoardData data = new BoardData();
		data.levelIndex = nLevel;
		// A new board starts at a full gauge of 1, so adding fGage − 1 sets the gauge to fGage:
		// for 0.5 that adds −0.5.
		data.IncreaseGageRatio(fGage - 1f);
		data.IncreaseClearTime(fTime);
		return new ScoreData(data);
	}

	[Fact]
	public void GaugeStaysBetweenZeroAndOne_WhileTheClockRuns()
	{
		BoardData data = new BoardData();
		// A match on a full gauge stays at 1, because the gauge is capped at the top.
		data.MatchTile();
		Assert.Equal(1f, data.gageRatio);
		data.Update(12.6f);
		data.Update(18f);
		// Each Update adds its seconds to the clock: 12.6 + 18 = 30.6.
		Assert.Equal(30.6f, data.clearTime, 4);
		data.Update(1000f);
		// A long update drains the gauge to 0 but not below.
		Assert.Equal(0f, data.gageRatio);
	}

	[Fact]
	public void UndoAndAFreeShuffleCostNoGauge_AMatchGivesSomeBack_EachIsCounted()
	{
		BoardData data = new BoardData();
		data.AddHintCount();
		data.AddShuffleCount(true);
		// Only the calls after this snapshot, the shuffle with false and the undo, are shown to
		// leave the gauge unchanged.
		float fGage = data.gageRatio;
		data.AddShuffleCount(false);
		data.AddUndoCount();
		Assert.Equal(fGage, data.gageRatio);
		data.MatchTile();
		Assert.Equal(fGage + 0.02f, data.gageRatio, 4);
		// The two shuffle calls are both counted.
		Assert.Equal(new[] { 1, 2, 1 }, new[] { data.hintCount, data.shuffleCount, data.undoCount });
	}

	[Fact]
	public void StarsFollowTheGauge_ScoreIsGaugeAndTimeShares()
	{
		BoardData data = new BoardData();
		Assert.Equal(3, data.starCount);
		// A new board has a full gauge and no time, which gives 10000.
		Assert.Equal(10000, data.currentScore);
		data.tileHighlightOn = false;
		data.Update(90f);
		Assert.Equal(2, data.starCount);
		// The score is a gauge share plus a time share, and 300 more seconds drop the time share
		// to nothing, leaving 3500.
		Assert.Equal(3500 + 2100, data.currentScore);
		data.IncreaseClearTime(300f);
		Assert.Equal(3500, data.currentScore);
		data.AddShuffleCount(true);
		Assert.Equal(1, data.starCount);
		data.IncreaseGageRatio(-1f);
		Assert.Equal(0, data.starCount);
		Assert.Equal(0, data.currentScore);
	}

	[Fact]
	public void ScoresAreKeptInLevelOrder_ReplacedOnlyByMoreStarsOrSameStarsAndMorePoints()
	{
		TestScene.Start();
		PlayerInfo info = PlayerInfo.GetInstance();
		Assert.True(info.AddScoreData(1, Score(2, 0.5f, 0f)));
		Assert.True(info.AddScoreData(1, Score(0, 0.5f, 0f)));
		Assert.True(info.AddScoreData(1, Score(1, 0.5f, 0f)));      // 2 stars, 6500
		// Same stars with fewer points is rejected, more stars wins despite fewer points, and
		// fewer stars loses despite more points.
		Assert.False(info.AddScoreData(1, Score(1, 0.5f, 100f)));   // 2 stars, 5500
		Assert.True(info.AddScoreData(1, Score(1, 0.55f, 0f)));     // 2 stars, 6850
		Assert.True(info.AddScoreData(1, Score(1, 0.65f, 300f)));   // 3 stars, 4550
		Assert.False(info.AddScoreData(1, Score(1, 0.5f, 0f)));     // 2 stars, 6500

		using (FileStream file = File.OpenRead(Path.Combine(TestScene.SaveDir, "Pyramid.sav")))
		{
			List<ScoreData> saved = (List<ScoreData>)new BinaryFormatter().Deserialize(file);
			// The levels were added as 2, 0, 1 but are saved sorted by level.
			Assert.Equal(new[] { 0, 1, 2 }, saved.Select(s => s.m_nLevel));
		}
	}

	static void ClearAndGoNext(GameBoard board)
	{
		board.MatchingRemainTiles();
		Play.Wait(10);
		// A review popup may come up after the clear and must be dismissed before NextGame is
		// clicked.
		if (TestScene.Top is ReviewPopup)
		{
			Play.Commands.Run("click Later");
			Play.Wait(2);
		}
		Assert.Equal("", Play.Commands.Run("click NextGame"));
		Play.Wait(6);
	}

	[Fact]
	public void AfterTheLastLevelComesTheFirstUnplayedLevel_AndTheFirstLevelWhenAllArePlayed()
	{
		GameBoard board = Play.Start();
		GameDB db = GameDB.GetInstance();
		db.playingCategory = 1;
		// The third level of the second stage is the last level of the last stage.
		db.playingLevel = 2;
		ClearAndGoNext(board);
		// Played: Basic 1, so Basic 2 is next.
		Assert.NotNull(PlayerInfo.GetInstance().GetScoreData(0, 0));
		// After clearing it, play moves to the first unplayed level, level 1 of stage 0 with 24
		// tiles.
		Assert.Equal(new[] { 0, 1, 24 }, new[] { db.playingCategory, db.playingLevel, board.m_lstTiles.Count });

		// Every level of both stages gets a record, so none is left unplayed and play falls back
		// to stage 0, level 0.
		for (int i = 0; i < 2; i++)
			for (int j = 0; j < 3; j++)
				PlayerInfo.GetInstance().AddScoreData(i, Score(j, 1f, 0f));
		db.SetPlayingLevelWithMinimumUnPlayedGame();
		Assert.Equal(new[] { 0, 0 }, new[] { db.playingCategory, db.playingLevel });
	}
}

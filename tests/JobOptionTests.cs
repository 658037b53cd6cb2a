/*
 * Jobs 19-21 of JOBS.md: the options popup, resetting the records, the help popup.
 */
using System.Linq;
using Xunit;

/// <summary>
/// Drives the game's menus by text commands and checks what "show" prints, the sound volumes, tile
/// colours and saved records. Job19 changes every option, then starts the program again over the
/// same save folder to check that each choice was kept. Job20 checks that Cancel keeps the records
/// and that Reset clears them across a restart. Job21 opens Help and closes it by the button and by
/// the back key. Each restart sees only what was saved before it.
/// </summary>
public class JobOptionTests
{
	[Fact]
	public void Job19_Options_GameFollowsAndTheyAreKept()
	{
		Commands c = Jobs.NewGame();
		// The waits let the menu and each popup come up before their controls are clicked.
		c.Do("click Menu", "wait 1", "click Options", "wait 2",
			"slide Music 0.3", "slide Effects 0.4", "slide Brightness 0", "click AutoZoom", "click DefaultHighlight",
			"click MatchAnimation", "click AutoReshuffle", "click ShowGauge", "click ShowPairs", "click ShowTime",
			"click Tiles2", "click Back", "wait 1", "click Menu", "wait 1");
		string show = c.Run("show");
		Assert.DoesNotContain("StarGauge", show);
		Assert.DoesNotContain("PairCount", show);
		Assert.DoesNotContain("TimeControl", show);
		// The Music slider's 0.3 must reach the game music source, compared to three decimal
		// places.
		Assert.Equal(0.3f, Parts.Source(SoundIndex.GameMusic).volume, 3);
		Assert.Equal(0.4f, Parts.Source(SoundIndex.Button).volume, 3);	// the Menu click
		Assert.All(c.Tiles(), t => Assert.Contains(t.R, new[] { 0.7f, 1f }));	// the lower layer darker
		Assert.Equal("Images/Tiles/Tile2", Parts.TileArt());

		// A second start over the same save folder, so anything checked from here on must have
		// come from the saves.
		c = TestScene.Start(keepSaves: true);
		c.Do("click QuickStart", "wait 6");
		show = c.Run("show");
		Assert.Contains("Highlight [on]", show);	// the default for a new board
		Assert.DoesNotContain("StarGauge", show);
		c.Do("click Menu", "wait 1", "click Options", "wait 2");
		show = c.Run("show");
		// Sliders are listed with two decimals, so 0.3 shows as 0.30.
		foreach (string setting in new[] { "Music [slider 0.30]", "Effects [slider 0.40]", "Brightness [slider 0.00]", "AutoZoom [off]",
			"DefaultHighlight [on]", "MatchAnimation [off]", "AutoReshuffle [on]", "ShowGauge [off]", "ShowPairs [off]", "ShowTime [off]", "Tiles2 [on]" })
			Assert.Contains(setting, show);
	}

	[Fact]
	public void Job20_ResetRecords_ConfirmClearsCancelKeeps()
	{
		Commands c = Jobs.NewGame();
		// A fresh board saved for level 0 of stage 0 gives exactly one cleared level before the
		// reset.
		PlayerInfo.GetInstance().AddScoreData(0, new ScoreData(new BoardData()));	// a record
		c.Do("click Menu", "wait 1", "click Options", "wait 2", "click ResetRecords", "wait 1");
		Assert.IsType<ResetAlertPopup>(TestScene.Top);
		c.Do("click Cancel", "wait 2");
		Assert.IsType<OptionPopup>(TestScene.Top);
		Assert.Equal(1, PlayerInfo.GetInstance().GetTotalClearLevelCount());
		// Reset is confirmed and Options closed by Back, so the restart below sees the cleared
		// records.
		c.Do("click ResetRecords", "wait 1", "click Reset", "wait 2", "click Back", "wait 1");

		c = TestScene.Start(keepSaves: true);
		c.Do("click SelectLevel", "wait 2");
		// None of the first stage's three levels is cleared any more.
		Assert.Equal("0/3", c.Text("Levels#1"));
	}

	[Fact]
	public void Job21_Help_OpensFromTheMenuAndClosesByBackButtonOrKey()
	{
		Commands c = Jobs.NewGame();
		c.Do("click Menu", "wait 1", "click Help", "wait 1");
		Assert.IsType<HelpPopup>(TestScene.Top);
		Assert.Contains("Match two open tiles", c.Run("show"));
		c.Do("click Back", "wait 1");
		Assert.IsType<GameForm>(TestScene.Top);
		// The second close uses the back key rather than the Back button.
		c.Do("click Help", "wait 1", "back", "wait 1");
		Assert.IsType<GameForm>(TestScene.Top);
	}
}

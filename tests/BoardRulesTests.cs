/*
 * The board's rules: which tiles are open, what a touch on a tile does, when hint, undo and shuffle
 * are allowed, what a shuffle leaves, and the automatic match of the last tiles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A started game's board, with its tiles placed and typed by the test where a case needs it.
public static class Play
{
	public static Commands Commands;

	public static GameBoard Start()
	{
		Commands = TestScene.Start();
		Commands.Run("click QuickStart");
		Commands.Run("wait 5");
		return Board();
	}

	public static GameBoard Board()
	{
		return ((MonoBehaviour)TestScene.Top).GetComponentInChildren<GameBoard>(true);
	}

	public static void Wait(float seconds)
	{
		Commands.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// x, y, h and type for each tile of the board, in the board's order.
	public static void Arrange(GameBoard board, params int[] xyht)
	{
		List<MahjongTile> tiles = board.m_lstTiles.ToList();
		for (int i = 0; i < tiles.Count; i++)
		{
			BoardPos pos = new BoardPos();
			pos.Set(xyht[i * 4], xyht[i * 4 + 1], xyht[i * 4 + 2]);
			tiles[i].boardPos = pos;
			tiles[i].tileType = xyht[i * 4 + 3];
		}
		GameBoard.SortTilesByBoardPos(board.m_lstTiles);
		GameBoard.SetCurrentPositionWithBasePosition(board.m_lstTiles);
		board.ModifyTileOpenFlag();
	}

	// Two rows of six, y 0 and 4; each row's types are nested pairs (1 2 3 3 2 1 and 4 5 6 6 5 4).
	public static void ArrangeRows(GameBoard board)
	{
		int[] types = { 1, 2, 3, 3, 2, 1, 4, 5, 6, 6, 5, 4 };
		Arrange(board, Enumerable.Range(0, 12).SelectMany(i => new[] { i % 6 * 2, i / 6 * 4, 0, types[i] }).ToArray());
	}

	public static MahjongTile At(GameBoard board, int x, int y, int h = 0)
	{
		return board.m_lstTiles.Concat(board.m_lstDeadTiles).Single(t => t.boardPos.x == x && t.boardPos.y == y && t.boardPos.h == h);
	}

	public static bool Touch(GameBoard board, MahjongTile tile)
	{
		return board.PickTile(tile.currentPosition.x, tile.currentPosition.y);
	}

	public static void Match(GameBoard board, MahjongTile tile1, MahjongTile tile2)
	{
		Touch(board, tile1);
		Touch(board, tile2);
	}

	public static List<MahjongTile> Pairs(GameBoard board)
	{
		List<MahjongTile> tiles = new List<MahjongTile>();
		board.GatherMatchingTiles(tiles);
		return tiles;
	}

	public static string Where(MahjongTile tile)
	{
		return tile.boardPos.x + "," + tile.boardPos.y + "," + tile.boardPos.h;
	}
}

public class BoardRulesTests
{
	[Fact]
	public void OpenTilesAreFreeOnOneSideAndUncovered_MatchingTilesNoLongerBlock()
	{
		GameBoard board = Play.Start();
		// Basic 1: two rows of four with a two-by-two layer on the middle.
		Assert.Equal(new[] { "0,0,0", "0,2,0", "6,0,0", "6,2,0", "2,0,1", "2,2,1", "4,0,1", "4,2,1" }.OrderBy(s => s),
			board.m_lstTiles.Where(t => t.isOpen).Select(Play.Where).OrderBy(s => s));

		MahjongTile left = Play.At(board, 0, 0), over = Play.At(board, 2, 0, 1);
		left.tileType = over.tileType;
		Play.Match(board, left, over);
		Assert.True(Play.At(board, 2, 0).isOpen);
		Assert.False(Play.At(board, 2, 2).isOpen);
	}

	[Fact]
	public void TouchKeepsAPickTouchedAgain_RefusesAClosedTileWithItsSideNeighbours_CancelsOffTheBoard()
	{
		GameBoard board = Play.Start();
		Play.ArrangeRows(board);
		MahjongTile a0 = Play.At(board, 0, 0), a2 = Play.At(board, 4, 0);
		Play.Touch(board, a0);
		Play.Touch(board, a0);
		Assert.Equal(new[] { a0 }, MahjongTile.m_lstPickedTile);

		// A closed tile is refused, and so are its neighbours in its layer; the pick stays.
		Play.Touch(board, a2);
		Assert.Equal(new[] { a2 }, MahjongTile.m_lstUnMatchingTile);
		Assert.Equal(new[] { "2,0,0", "6,0,0" }, MahjongTile.m_lstSideUnMatchingTile.Select(Play.Where).OrderBy(s => s));
		Assert.Equal(new[] { a0 }, MahjongTile.m_lstPickedTile);

		Assert.False(board.PickTile(-500f, 500f));
		Assert.Empty(MahjongTile.m_lstPickedTile);
	}

	[Fact]
	public void HintNeedsAnOpenPairAndCountsOnce_ShuffleNeedsAQuietBoardOfMoreThanTwo_UndoCountsOnce()
	{
		GameBoard board = Play.Start();
		Play.ArrangeRows(board);
		MahjongTile[] a = Enumerable.Range(0, 6).Select(i => Play.At(board, i * 2, 0)).ToArray();
		MahjongTile[] b = Enumerable.Range(0, 6).Select(i => Play.At(board, i * 2, 4)).ToArray();
		a[5].tileType = 7;
		b[5].tileType = 8;
		Assert.Empty(Play.Pairs(board));
		Assert.False(board.HintTile());
		a[5].tileType = 1;
		b[5].tileType = 4;
		Assert.True(board.HintTile());
		Assert.False(board.HintTile());
		Assert.Equal(1, board.boardData.hintCount);

		Assert.True(board.IsShuffleEnable());
		Assert.Empty(MahjongTile.m_lstHintingTile);
		Assert.False(board.IsUndoEnable());

		for (int i = 0; i < 3; i++)
			Play.Match(board, a[i], a[5 - i]);
		Play.Match(board, b[0], b[5]);
		Assert.False(board.IsShuffleEnable());
		Play.Wait(3);
		Play.Match(board, b[1], b[4]);
		Play.Wait(3);
		Assert.Equal(new[] { b[2], b[3] }, board.m_lstTiles);
		Assert.False(board.IsShuffleEnable());

		board.UndoTile();
		Assert.Equal(1, board.boardData.undoCount);
		Assert.False(board.IsUndoEnable());
	}

	[Fact]
	public void ShuffleLeavesAnOpenPair()
	{
		GameBoard board = Play.Start();
		List<MahjongTile> tiles = board.m_lstTiles.ToList();
		for (int i = 0; i < tiles.Count; i++)
			tiles[i].tileType = i % 6 + 1;
		UnityEngine.Random.InitState(7);
		for (int i = 0; i < 20; i++)
		{
			Assert.True(board.ShuffleTiles());
			board.ModifyTileOpenFlag();
			Assert.Contains(board.m_lstTiles.Where(t => t.isOpen).GroupBy(t => t.tileType), g => g.Count() >= 2);
		}
	}

	[Fact]
	public void ShuffleIsRefusedWithOneOpenTile()
	{
		GameBoard board = Play.Start();
		Play.Arrange(board, Enumerable.Range(0, 12).SelectMany(h => new[] { 0, 0, h, h % 6 + 1 }).ToArray());
		Assert.False(board.IsShuffleEnable());
	}
}

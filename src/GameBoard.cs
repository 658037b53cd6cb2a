/*
 * Runs a mahjong solitaire board. It builds tiles from a layout or from a saved BoardData, keeps
 * live tiles in m_lstTiles and removed ones in m_lstDeadTiles, and passes per-frame updates and
 * GameMsg messages on to them. Player input goes through PickTile, which hit-tests tiles and sends
 * pick, match or invalid messages; open flags are then recomputed with IsOpenTile. Undo and hint
 * checks read the static state lists kept by MahjongTile, so those lists and the two local lists
 * have to stay in step. Shuffling rearranges board positions only, never tile types, and simulates
 * the removal of open pairs while it places them.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

/// <summary>
/// Every tile is created as a child of this object, which is how Clear destroys them all.
/// </summary>
public class GameBoard : MonoBehaviour, IUpdateAble
{
	//
	// member variables
	//
	private int m_nLayoutHeight;

	[System.NonSerialized]
	public GameMediator m_game;

	//
	// properties
	//
	public MahjongTile.TileData[] tileDataArray
	{
		get
		{
			return m_boardData.m_tileDataArray;
		}
		set
		{
			m_boardData.m_tileDataArray = value;
		}
	}
	/// <summary>
	/// Number of layers in use, recomputed by ModifyLayoutHeight as the highest live boardPos.h
	/// plus one.
	/// </summary>
	public int layoutHeight
	{
		get
		{
			return m_nLayoutHeight;
		}
	}
	public bool tileHighlightOn
	{
		get
		{
			return m_boardData.tileHighlightOn;
		}
		set
		{
			m_boardData.tileHighlightOn = value;
		}
	}

	public BoardData boardData
	{
		get
		{
			return m_boardData;
		}
	}

	//
	// attributes
	//
	[System.NonSerialized]
	private BoardData m_boardData = new BoardData();
	[System.NonSerialized]
	public List<MahjongTile> m_lstTiles = new List<MahjongTile>();
	[System.NonSerialized]
	public List<MahjongTile> m_lstDeadTiles = new List<MahjongTile>();

	/// <summary>
	/// Tint stored as RGBA components; Clear resets it to opaque white (1,1,1,1).
	/// </summary>
	public Vector4 m_vTintColor = new Vector4();

	/// <summary>
	/// Pool of the 37 tile type indices 0 to 36, filled once by the constructor; CreateNewBoard
	/// reshuffles it in place and hands out types from it in order.
	/// </summary>
	private List<int> m_lstRandomTiletype = new List<int>();

	private GameBoard()
	{
		for (int i = 0; i < 37; i++)
			m_lstRandomTiletype.Add(i);
	}

	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Empties the board before a new or loaded board is built, and also resets MahjongTile's
	/// static state lists, which the undo and hint checks read.
	/// </summary>
	public void Clear()
	{
		tileDataArray = null;
		m_nLayoutHeight = 0;
		m_vTintColor.Set(1f, 1f, 1f, 1f);

		m_boardData.Reset();
		m_lstTiles.Clear();
		m_lstDeadTiles.Clear();
		MahjongTile.ResetStaticVariable();

		// Every tile was parented to this object, so destroying the children disposes of all tile
		// instances, live and dead.
		GameUtil.DestroyAllChildren(gameObject);
	}

	/// <summary>
	/// Every live tile is updated, but inactive dead tiles are skipped.
	/// </summary>
	public void UpdateTileColor(float fDTime, bool bOriginColor)
	{
		for (int i = 0; i < m_lstTiles.Count; i++)
			m_lstTiles[i].UpdateTileColor(fDTime, bOriginColor);

		for (int i = 0; i < m_lstDeadTiles.Count; i++)
			if (m_lstDeadTiles[i].gameObject.activeSelf)
				m_lstDeadTiles[i].UpdateTileColor(fDTime, bOriginColor);
	}

	public void GameUpdate(float fDTime)
	{
		ModifyLayoutHeight();

		for (int i = 0; i < m_lstTiles.Count; i++)
			m_lstTiles[i].GameUpdate(fDTime);

		for (int i = 0; i < m_lstDeadTiles.Count; i++)
			if (m_lstDeadTiles[i].gameObject.activeSelf)
				m_lstDeadTiles[i].GameUpdate(fDTime);

		// Tiles that died during this frame move to the dead list only after their update has run.
		// The index steps back after RemoveAt so the tile that slid into slot i is not skipped.
		for (int i = 0; i < m_lstTiles.Count; i++)
		{
			if (m_lstTiles[i].isDead)
			{
				m_lstDeadTiles.Add(m_lstTiles[i]);
				m_lstTiles.RemoveAt(i);
				i--;
			}
		}
	}

	public void ScoreUpdate(float fDTime)
	{
		m_boardData.Update(fDTime);
	}

	/// <summary>
	/// Unlike the update loops, dead tiles receive the message even when inactive.
	/// </summary>
	public void BroadcastMessageToAllTiles(GameMsg msg)
	{
		for (int i = 0; i < m_lstTiles.Count; i++)
			m_lstTiles[i].HandleMessage(msg);

		for (int i = 0; i < m_lstDeadTiles.Count; i++)
			m_lstDeadTiles[i].HandleMessage(msg);
	}

	public void CreateNewBoard()
	{
		Clear();

		// 500 random swaps mix the type pool so the order of types differs per board; a swap is
		// skipped when both indices are equal.
		for (int i = 0; i < 500; i++)
		{
			int nIndex1 = Random.Range(0, m_lstRandomTiletype.Count);
			int nIndex2 = Random.Range(0, m_lstRandomTiletype.Count);

			if (nIndex1 != nIndex2)
			{
				int t = m_lstRandomTiletype[nIndex1];
				m_lstRandomTiletype[nIndex1] = m_lstRandomTiletype[nIndex2];
				m_lstRandomTiletype[nIndex2] = t;
			}
		}

		m_boardData.m_layoutData = GameDB.GetInstance().GetPlayingLayout();
		m_boardData.categoryIndex = GameDB.GetInstance().playingCategory;
		m_boardData.levelIndex = GameDB.GetInstance().playingLevel;

		tileHighlightOn = GameOption.GetInstance().useDefaultHighlight;
		// One TileData per layout node.
		m_boardData.m_tileDataArray = new MahjongTile.TileData[m_boardData.m_layoutData.m_nNodeCount];

		int nIndex = 0;
		// Nodes are filled two at a time with one type, so each type is placed as a pair. After 37
		// pairs the pool index wraps to 0, so with 76 nodes the first type in the pool is used by
		// four tiles.
		for (int i = 0; i < m_boardData.m_layoutData.m_nNodeCount; i += 2)
		{
			int nTileType = m_lstRandomTiletype[nIndex]; ++nIndex; if (nIndex >= m_lstRandomTiletype.Count) nIndex = 0;
			for (int j = 0; j < 2; j++)
			{
				MahjongTile mjtTile = Instantiate(ResourceManager.GetInstance().m_mahjongTile);
				GameUtil.TransformSetParent(gameObject.transform, mjtTile.gameObject.transform);
				m_lstTiles.Add(mjtTile);

				// Node n reads the three consecutive layout values at 3n, 3n+1 and 3n+2; for
				// example, node 5 uses entries 15, 16 and 17.
				tileDataArray[i + j] = new MahjongTile.TileData(
					m_boardData.m_layoutData.m_boardPos[((i + j) * 3) + 0], m_boardData.m_layoutData.m_boardPos[((i + j) * 3) + 1], m_boardData.m_layoutData.m_boardPos[((i + j) * 3) + 2],
					nTileType, false);
				mjtTile.Create(this, tileDataArray[i + j]);
			}
		}

		// Types were laid down in layout order, so positions are rearranged by ShuffleTiles before
		// current positions are taken from the new base positions.
		ShuffleTiles(m_lstTiles);

		SetCurrentPositionWithBasePosition(m_lstTiles);
		ModifyTileOpenFlag();
		ModifyLayoutHeight();
	}

	/// <summary>
	/// Expects the stream positioned at a BoardData written by SaveToFile. The dead flag in each
	/// saved tile's data decides which list the rebuilt tile joins.
	/// </summary>
	public void CreateBoardFromSaveFile(BinaryFormatter bf, FileStream file)
	{
		Clear();

		m_boardData = (BoardData)(bf.Deserialize(file));

		for (int i = 0; i < m_boardData.m_tileDataArray.Length; i++)
		{
			MahjongTile mjtTile = Instantiate(ResourceManager.GetInstance().m_mahjongTile);
			GameUtil.TransformSetParent(gameObject.transform, mjtTile.gameObject.transform);
			mjtTile.CreateFromFile(this, m_boardData.m_tileDataArray[i]);

			if (m_boardData.m_tileDataArray[i].m_bDead == false)
				m_lstTiles.Add(mjtTile);
			else
				m_lstDeadTiles.Add(mjtTile);
		}

		// The saved category and level are pushed back into GameDB so it matches the loaded board.
		GameDB.GetInstance().playingCategory = m_boardData.categoryIndex;
		GameDB.GetInstance().playingLevel = m_boardData.levelIndex;

		// Sorting by board position sets draw order for the live tiles before positions and open
		// flags are refreshed.
		SortTilesByBoardPos(m_lstTiles);
		SetCurrentPositionWithBasePosition(m_lstTiles);
		ModifyTileOpenFlag();
		ModifyLayoutHeight();
	}

	/// <summary>
	/// Copies each tile's current data back into the array, live tiles first and then dead ones,
	/// before serializing. Live and dead counts together must not exceed the array length fixed
	/// when the board was built.
	/// </summary>
	public void SaveToFile(BinaryFormatter bf, FileStream file)
	{
		int nIndex = 0;
		for (int i = 0; i < m_lstTiles.Count; i++)
			m_boardData.m_tileDataArray[nIndex++] = m_lstTiles[i].tileData;

		for (int i = 0; i < m_lstDeadTiles.Count; i++)
			m_boardData.m_tileDataArray[nIndex++] = m_lstDeadTiles[i].tileData;

		bf.Serialize(file, m_boardData);
	}

	/// <summary>
	/// Undo needs at least two tiles in MahjongTile's static dead list, and every live tile must be
	/// counted in the normal, picked or hinting lists; if any live tile is in another state the
	/// sums differ and undo is refused.
	/// </summary>
	public bool IsUndoEnable()
	{
		return ((MahjongTile.m_lstDeadTile.Count >= 2) &&
				((MahjongTile.m_lstNormalTile.Count +
				 MahjongTile.m_lstPickedTile.Count +
				 MahjongTile.m_lstHintingTile.Count) == m_lstTiles.Count));
	}

	/// <summary>
	/// Allowed only when the normal and picked lists together account for every live tile.
	/// </summary>
	public bool IsHintEnable()
	{
		return (MahjongTile.m_lstNormalTile.Count + MahjongTile.m_lstPickedTile.Count) == m_lstTiles.Count;
	}

	public bool IsShuffleEnable()
	{
		if (GetOpenedTileCount() <= 1)
			return false;

		if (m_lstTiles.Count <= 2)
			return false;

		// Runs only after the two early exits, so active hints are cleared only when this check
		// goes on to the hint test.
		CancelTileHint();

		return (m_lstTiles.Count > 0 && IsHintEnable());
	}

	private void TileRecycle(MahjongTile node)
	{
		m_lstDeadTiles.Remove(node);
		m_lstTiles.Add(node);
	}

	public void IncreaseShuffleCount(bool bApplyGage)
	{
		m_boardData.AddShuffleCount(bApplyGage);
	}

	public bool UndoTile()
	{
		if (IsUndoEnable())
		{
			for (int i = 0; i < 2; i++)
			{
				// Both passes read the last entry of the static dead list, so they reach two
				// different tiles only if handling the undo message takes the node off that list.
				MahjongTile node = MahjongTile.m_lstDeadTile[MahjongTile.m_lstDeadTile.Count - 1];
				// The first tile of the pair gets true in the undo message and the second gets
				// false.
				node.HandleMessage(GameMsg.Create(MsgID.GameMsg_UndoTile).SetBooleanParam(i == 0 ? true : false));
				TileRecycle(node);
			}

			ModifyTileOpenFlag();
			// Recycled tiles were appended at the end of the live list, so sorting restores their
			// draw order.
			SortTilesByBoardPos();
			m_boardData.AddUndoCount();
			CancelTilePick();
			CancelTileHint();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Sends the hint message only to the two given tiles, and only when IsHintEnable holds at that
	/// moment.
	/// </summary>
	private bool HintTile(MahjongTile tile1, MahjongTile tile2)
	{
		if (IsHintEnable())
		{
			for (int i = 0; i < m_lstTiles.Count; i++)
				if (m_lstTiles[i] == tile1 || m_lstTiles[i] == tile2)
					m_lstTiles[i].HandleMessage(GameMsg.Create(MsgID.GameMsg_Hinting));

			return true;
		}

		return false;
	}

	public bool HintTile()
	{
		bool bHint = false;

		List<MahjongTile> lstMatchingTiles = new List<MahjongTile>();
		GatherMatchingTiles(lstMatchingTiles);

		// GatherMatchingTiles leaves only open tiles of even-count types, shuffled, so when two or
		// more remain the first tile always has a same-type partner later in the list. The hint
		// count rises only when the private overload accepted the hint.
		if (lstMatchingTiles.Count >= 2)
		{
			for (int i = 1; i < lstMatchingTiles.Count; i++)
			{
				if (lstMatchingTiles[0].tileType == lstMatchingTiles[i].tileType)
				{
					bHint = HintTile(lstMatchingTiles[0], lstMatchingTiles[i]);
					break;
				}
			}
		}

		if (bHint)
		{
			m_boardData.AddHintCount();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Shared scratch list for the shuffle helpers: the tiles being rearranged plus the tiles
	/// already set aside, so placement checks also see set-aside tiles. Being static, it is
	/// overwritten on every call.
	/// </summary>
	static List<MahjongTile> lstTotal = new List<MahjongTile>();

	public static void SetCurrentPositionWithBasePosition(List<MahjongTile> lstTiles)
	{
		for (int i = 0; i < lstTiles.Count; i++)
			lstTiles[i].currentPosition = lstTiles[i].basePosition;
	}

	/// <summary>
	/// nextBoardPos is a staging copy: the shuffle helpers swap it and check neighbours against it,
	/// then commit it to boardPos only at the end.
	/// </summary>
	public static void SetNextBoardPosWithBoardPos(List<MahjongTile> lstTiles)
	{
		for (int i = 0; i < lstTiles.Count; i++)
			lstTiles[i].nextBoardPos = lstTiles[i].boardPos;
	}

	public static void SetBoardPosWithNextBoardPos(List<MahjongTile> lstTiles)
	{
		for (int i = 0; i < lstTiles.Count; i++)
			lstTiles[i].boardPos = lstTiles[i].nextBoardPos;
	}

	/// <summary>
	/// Visits every remaining tile once, tries up to 100 random partners for it, and swaps the two
	/// staged positions when a partner is valid. Returns true if at least one swap happened, and
	/// false at once when at most one tile is open.
	/// </summary>
	private static bool ShuffleTilesSubSimple(List<MahjongTile> lstTiles, List<MahjongTile> lstCompletionTiles, bool bSolveEnable)
	{
		bool bResult = false;
		if (GetOpenedTileCount(lstTiles) <= 1)
			return false;
		
		lstTotal.Clear();
		for (int i = 0; i < lstTiles.Count; i++)
			lstTotal.Add(lstTiles[i]);

		for (int i = 0; i < lstCompletionTiles.Count; i++)
			lstTotal.Add(lstCompletionTiles[i]);

		SetNextBoardPosWithBoardPos(lstTiles);
		int nTryCount = lstTiles.Count;
		for (int i = 0; i < nTryCount; i++)
		{
			int j, k;
			
			int nIndex1 = i;
			
			bool bFound = true;
			int nFindCounter = 0;
			while (true)
			{
				j = Random.Range(0, lstTiles.Count);
				// Drawing the tile itself or a tile of the same type ends the search. The same
				// index then means no swap, while a same-type partner is swapped, which changes no
				// type around either position.
				if (nIndex1 == j || lstTiles[nIndex1].tileType == lstTiles[j].tileType)
					break;
				
				bool bValid = true;
				// When the arrangement is solvable, a swap is refused if a tile of the partner's
				// type would sit within one step in x and y of the first position, or a tile of
				// the first type within one step of the partner's position. Layers are not
				// compared; for example, a first tile at x=4,y=2 rejects a partner type present
				// anywhere in x=3..5, y=1..3.
				if (bSolveEnable)
				{
					for (k = 0; k < lstTotal.Count; k++)
					{
						if ((object)lstTotal[k] == (object)lstTiles[nIndex1] ||
							(object)lstTotal[k] == (object)lstTiles[j])
							continue;
						
						if (lstTotal[k].nextBoardPos.x >= lstTiles[nIndex1].nextBoardPos.x-1 && lstTotal[k].nextBoardPos.x <= lstTiles[nIndex1].nextBoardPos.x+1 &&
							lstTotal[k].nextBoardPos.y >= lstTiles[nIndex1].nextBoardPos.y-1 && lstTotal[k].nextBoardPos.y <= lstTiles[nIndex1].nextBoardPos.y+1 && lstTotal[k].tileType == lstTiles[j].tileType)
						{
							bValid = false;
							break;
						}
						else if (lstTotal[k].nextBoardPos.x >= lstTiles[j].nextBoardPos.x-1 && lstTotal[k].nextBoardPos.x <= lstTiles[j].nextBoardPos.x+1 &&
							lstTotal[k].nextBoardPos.y >= lstTiles[j].nextBoardPos.y-1 && lstTotal[k].nextBoardPos.y <= lstTiles[j].nextBoardPos.y+1 && lstTotal[k].tileType == lstTiles[nIndex1].tileType)
						{
							bValid = false;
							break;
						}
					}
				}
				
				if (bValid)
					break;
				
				nFindCounter++;
				if (nFindCounter >= 100)
				{
					bFound = false;
					break;
				}
			}
			
			// After 100 failed tries bFound is false and both positions stay as they were.
			if (bFound && nIndex1 != j && j >= 0 && j < lstTiles.Count)
			{
				BoardPos boardPos = new BoardPos(lstTiles[nIndex1].nextBoardPos);
				lstTiles[nIndex1].nextBoardPos = lstTiles[j].nextBoardPos;
				lstTiles[j].nextBoardPos = boardPos;
				bResult = true;
			}
		}
		SetBoardPosWithNextBoardPos(lstTiles);

		return bResult;
	}

	/// <summary>
	/// Same neighbour check as ShuffleTilesSubSimple, but both tiles are random and the pass makes
	/// Count*5+1 attempts, so 10 tiles give 51. A same-index or same-type candidate is redrawn
	/// without counting toward the 100-try limit.
	/// </summary>
	private static bool ShuffleTilesSub(List<MahjongTile> lstTiles, List<MahjongTile> lstCompletionTiles, bool bSolveEnable)
	{
		bool bResult = false;
		if (GetOpenedTileCount(lstTiles) <= 1)
			return false;

		lstTotal.Clear();
		for (int i = 0; i < lstTiles.Count; i++)
			lstTotal.Add(lstTiles[i]);

		for (int i = 0; i < lstCompletionTiles.Count; i++)
			lstTotal.Add(lstCompletionTiles[i]);

		// 본격적인 셔플 로직

		SetNextBoardPosWithBoardPos(lstTiles);
		int nTryCount = lstTiles.Count * 5 + 1;
		for (int i = 0; i < nTryCount; i++)
		{
			int j, k;
			
			int nIndex1 = Random.Range(0, lstTiles.Count);


			bool bFound = true;
			int nFindCounter = 0;
			while (true)
			{
				j = Random.Range(0, lstTiles.Count);
				if (nIndex1 == j || lstTiles[nIndex1].tileType == lstTiles[j].tileType)
					continue;

				bool bValid = true;
				if (bSolveEnable)
				{
					for (k = 0; k < lstTotal.Count; k++)
					{
						if ((object)lstTotal[k] == (object)lstTiles[nIndex1] ||
							(object)lstTotal[k] == (object)lstTiles[j])
							continue;

						if (lstTotal[k].nextBoardPos.x >= lstTiles[nIndex1].nextBoardPos.x-1 && lstTotal[k].nextBoardPos.x <= lstTiles[nIndex1].nextBoardPos.x+1 &&
							lstTotal[k].nextBoardPos.y >= lstTiles[nIndex1].nextBoardPos.y-1 && lstTotal[k].nextBoardPos.y <= lstTiles[nIndex1].nextBoardPos.y+1 && lstTotal[k].tileType == lstTiles[j].tileType)
						{
							bValid = false;
							break;
						}
						else if (lstTotal[k].nextBoardPos.x >= lstTiles[j].nextBoardPos.x-1 && lstTotal[k].nextBoardPos.x <= lstTiles[j].nextBoardPos.x+1 &&
							lstTotal[k].nextBoardPos.y >= lstTiles[j].nextBoardPos.y-1 && lstTotal[k].nextBoardPos.y <= lstTiles[j].nextBoardPos.y+1 && lstTotal[k].tileType == lstTiles[nIndex1].tileType)
						{
							bValid = false;
							break;
						}
					}
				}

				if (bValid)
					break;

				nFindCounter++;
				if (nFindCounter >= 100)
				{
					bFound = false;
					break;
				}
			}
																						
			if (bFound)
			{
				BoardPos boardPos = new BoardPos(lstTiles[nIndex1].nextBoardPos);
				lstTiles[nIndex1].nextBoardPos = lstTiles[j].nextBoardPos;
				lstTiles[j].nextBoardPos = boardPos;
				bResult = true;
			}
		}
		SetBoardPosWithNextBoardPos(lstTiles);

		return bResult;
	}

	public bool ShuffleTiles()
	{
		return ShuffleTiles(m_lstTiles);
	}

	public static bool ShuffleTiles(List<MahjongTile> lstTiles)
	{
		if (lstTiles.Count == 0)
			return false;

		// A first pass of Count random position swaps with no checks.
		for (int i = 0; i < lstTiles.Count; i++)
		{
			int nIndex1 = Random.Range(0, lstTiles.Count);
			int nIndex2 = Random.Range(0, lstTiles.Count);
			if (nIndex1 != nIndex2)
			{
				BoardPos boardPos = new BoardPos(lstTiles[nIndex1].boardPos);
				lstTiles[nIndex1].boardPos = lstTiles[nIndex2].boardPos;
				lstTiles[nIndex2].boardPos = boardPos;
			}
		}

		List<MahjongTile> lstCompletionTiles = new List<MahjongTile>();

		// Solvability is judged once, on the arrangement left by the unchecked swaps, and that
		// flag steers every round below.
		bool bSolveEnable = IsSolveEnable(lstTiles);
		// Each round rearranges the tiles still in play, then moves every open matching pair into
		// lstCompletionTiles, imitating play. Set-aside tiles keep the positions they had in that
		// round.
		do
		{
			// If the rearrangement could not proceed, all set-aside tiles are put back in play and
			// one more attempt runs on the full set.
			if (ShuffleTilesSubSimple(lstTiles, lstCompletionTiles, bSolveEnable) == false)
			{
				for (int i = 0; i < lstCompletionTiles.Count; i++)
					lstTiles.Add(lstCompletionTiles[i]);
				lstCompletionTiles.Clear();

				ShuffleTilesSubSimple(lstTiles, lstCompletionTiles, bSolveEnable);
			}

			RemoveMatchingTiles(lstTiles, lstCompletionTiles);

			int nOpened = GetOpenedTileCount(lstTiles);
			// Without a solvable arrangement, a single open tile means no further pair can come
			// out, so the rest is set aside as it stands and the loop ends.
			if (bSolveEnable == false && nOpened == 1)
			{
				for (int i = 0; i < lstTiles.Count; i++)
					lstCompletionTiles.Add(lstTiles[i]);

				break;
			}

		} while (lstTiles.Count > 0);

		// Sorting sets draw order for the final list, which replaces the caller's list contents.
		// The method returns true whenever the list was non-empty.
		SortTilesByBoardPos(lstCompletionTiles);

		lstTiles.Clear();
		for (int i = 0; i < lstCompletionTiles.Count; i++)
			lstTiles.Add(lstCompletionTiles[i]);

		return true;
	}

	public int GetOpenedTileCount()
	{
		return GetOpenedTileCount(m_lstTiles);
	}

	/// <summary>
	/// Openness is judged only against the tiles in the given list, and each IsOpenTile call also
	/// stores its answer in testOpen.
	/// </summary>
	public static int GetOpenedTileCount(List<MahjongTile> lstTiles)
	{
		int nResult = 0;

		for (int i = 0; i < lstTiles.Count; i++)
		{
			if (IsOpenTile(lstTiles[i], lstTiles))
			   nResult++;
		}

		return nResult;
	}

	public void GatherMatchingTiles(List<MahjongTile> lstMatchingTiles)
	{
		GatherMatchingTiles(m_lstTiles, lstMatchingTiles);
	}

	public static void GatherMatchingTiles(List<MahjongTile> lstTiles, List<MahjongTile> lstMatchingTiles)
	{
		lstMatchingTiles.Clear();
		for (int i = 0; i < lstTiles.Count; i++)
		{
			if (IsOpenTile(lstTiles[i], lstTiles))
				lstMatchingTiles.Add(lstTiles[i]);
		}

		// 100 random swaps put the open tiles in random order, so hints and simulated removals do
		// not always take the same pair.
		if (lstMatchingTiles.Count > 0)
		{
			// 힌트 Shuffle
			for (int i = 0; i < 100; i++)
			{
				int nIndex1 = Random.Range(0, lstMatchingTiles.Count);
				int nIndex2 = Random.Range(0, lstMatchingTiles.Count);

				if (nIndex1 != nIndex2)
				{
					MahjongTile t = lstMatchingTiles[nIndex1];
					lstMatchingTiles[nIndex1] = lstMatchingTiles[nIndex2];
					lstMatchingTiles[nIndex2] = t;
				}
			}
		}

		int j;
		// Walking from the end, a type with an odd count loses one tile, the last one of that
		// type; its count is then even and the rest stay. For example, types A,B,A,A become A,A:
		// the last A and the lone B drop out.
		for (int i = lstMatchingTiles.Count-1; i >= 0; i--)
		{
			MahjongTile tile = lstMatchingTiles[i];
			
			int nCount = 0;
			for (j = 0; j < lstMatchingTiles.Count; j++)
			{
				if (lstMatchingTiles[j].tileType == tile.tileType)
					nCount++;
			}

			if (nCount % 2 == 1)
				lstMatchingTiles.RemoveAt(i);
		}
	}

	/// <summary>
	/// Gathers again after each round, because removing tiles can open others. Each round moves all
	/// gathered tiles from lstTiles to lstCompletionTiles, and the loop stops when nothing is
	/// gathered or lstTiles is empty.
	/// </summary>
	private static void RemoveMatchingTiles(List<MahjongTile> lstTiles, List<MahjongTile> lstCompletionTiles)
	{
		int i;
		List<MahjongTile> lstMatchingTiles = new List<MahjongTile>();

		while (true)
		{
			GatherMatchingTiles(lstTiles, lstMatchingTiles);

			if (lstMatchingTiles.Count > 0)
			{
				for (i = 0; i < lstMatchingTiles.Count; i++)
				{
					MahjongTile tile = lstMatchingTiles[i];
				
					for (int j = 0; j < lstTiles.Count; j++)
					{
						if ((object)lstTiles[j] == (object)tile)
						{
							lstTiles.RemoveAt(j);
							break;
						}
					}
				
					lstCompletionTiles.Add(tile);
				}
				
				if (lstTiles.Count == 0)
					break;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Sorts a copy of the live tiles by type so equal types sit together, then pairs neighbours
	/// 0-1, 2-3 and so on, telling the first of each pair true and the second false. With an odd
	/// count the last tile is left out, and pairs share a type only when every type has an even
	/// count.
	/// </summary>
	public void MatchingRemainTiles()
	{
		int i;

		List<MahjongTile> lstTiles = new List<MahjongTile>();

		for (i = 0; i < m_lstTiles.Count; i++)
			lstTiles.Add(m_lstTiles[i]);

		SortTilesByType(lstTiles);

		for (i = 0; i < lstTiles.Count-1; i+=2)
		{
			MahjongTile tile1 = lstTiles[i    ];
			MahjongTile tile2 = lstTiles[i + 1];

			tile1.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileMatch).SetBooleanParam(true).SetObject(tile2));
			tile2.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileMatch).SetBooleanParam(false).SetObject(tile1));
		}

	}

	/// <summary>
	/// Simulates play on a copy by removing two open tiles at a time without looking at their
	/// types. Returns true on reaching a state with no open tile, an empty list included, and false
	/// when exactly one is open. Sorting the copy also rewrites the tiles' draw order.
	/// </summary>
	private static bool IsSolveEnable(List<MahjongTile> lstTiles)
	{
		int i, j;
		List<MahjongTile> lstTest = new List<MahjongTile>();

		for (i = 0; i < lstTiles.Count; i++)
			lstTest.Add(lstTiles[i]);

		SortTilesByBoardPos(lstTest);

		for (i = 0; i < lstTest.Count; i++)
			lstTest[i].testOpen = false;

		while (true)
		{
			int nOpened = GetOpenedTileCount(lstTest);
			if (nOpened == 0)
				return true;
			else if (nOpened == 1)
				return false;

			// Removes the open tile that comes last in board order and the nearest open tile
			// before it; i is removed first because it is the higher index, which leaves j valid.
			for (i = lstTest.Count - 1; i >= 0; i--)
			{
				if (lstTest[i].testOpen)
				{
					for (j = i - 1; j >= 0; j--)
					{
						if (lstTest[j].testOpen)
						{
							lstTest.RemoveAt(i);
							lstTest.RemoveAt(j);
							break;
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only tiles at the same or a higher layer that are not flagged isMatchingTile can block.
	/// Within x-2..x+2 and y-1..y+1, a tile exactly two left blocks the left side, one exactly two
	/// right blocks the right side, and anything closer blocks both; the tile is open if either
	/// side stays free. For example, a tile at x=4,y=2,h=0 with a neighbour at x=2,y=3,h=0 is still
	/// open, but a tile at x=5,y=2,h=1 closes it.
	/// </summary>
	private static bool IsOpenTile(MahjongTile tile, List<MahjongTile> lstTiles)
	{
		bool bOpenLeft  = true;
		bool bOpenRight = true;

		for (int i = 0; i < lstTiles.Count; i++)
		{
			if ((object)tile == (object)lstTiles[i])
				continue;

			if (tile.boardPos.h > lstTiles[i].boardPos.h)
				continue;

			if (lstTiles[i].isMatchingTile)
				continue;

			if (   lstTiles[i].boardPos.x >= tile.boardPos.x - 2 && lstTiles[i].boardPos.x <= tile.boardPos.x + 2
				&& lstTiles[i].boardPos.y >= tile.boardPos.y - 1 && lstTiles[i].boardPos.y <= tile.boardPos.y + 1)
			{
				if (lstTiles[i].boardPos.x == tile.boardPos.x - 2)
				{
					bOpenLeft = false;
				}
				else if (lstTiles[i].boardPos.x == tile.boardPos.x + 2)
				{
					bOpenRight = false;
				}
				else
				{
					bOpenLeft  = false;
					bOpenRight = false;
				}

				if (bOpenLeft == false && bOpenRight == false)
					break;
			}
		}

		tile.testOpen = (bOpenLeft || bOpenRight);
		return tile.testOpen;
	}

	/// <summary>
	/// Grid x steps are 42 units, half the 84-wide hit box, and each layer shifts 10 left and 10
	/// up. For example, x=3,y=2,h=1 gives (116, -102, 0).
	/// </summary>
	public static Vector3 GetTileBasePosition(MahjongTile tile)
	{
		Vector3 v; 
		v.x = 42 * (float)tile.boardPos.x - 10 * (float)tile.boardPos.h;
		v.y = -56 * (float)tile.boardPos.y + 10 * (float)tile.boardPos.h;
		v.z = 0.0f;
		return v;
	}

	/// <summary>
	/// Orders by layer first and then by x+y, so tiles on the same layer with equal x+y, such as
	/// (2,3) and (3,2), compare equal. Layers stay separate only while x+y is below 10000.
	/// </summary>
	private static int TileBoardPosCompare(MahjongTile tile1, MahjongTile tile2)
	{
		int p1 = tile1.boardPos.h * 10000 + tile1.boardPos.x + tile1.boardPos.y;
		int p2 = tile2.boardPos.h * 10000 + tile2.boardPos.x + tile2.boardPos.y;
		if (p1 == p2) return 0;
		if (p1 < p2)  return -1;
		return 1; 
	}

	/// <summary>
	/// Descending by type: a higher tileType sorts earlier.
	/// </summary>
	private static int TileTypeCompare(MahjongTile tile1, MahjongTile tile2)
	{
		if (tile1.tileType == tile2.tileType)
			return 0;

		if (tile1.tileType < tile2.tileType)
			return 1;

		return -1;
	}

	public void SortTilesByBoardPos()
	{
		SortTilesByBoardPos(m_lstTiles);
	}

	/// <summary>
	/// List order becomes draw order: later tiles get higher sorting values (i*3 on the
	/// SpriteRenderer, or spriteOrder i), so upper layers are drawn over lower ones.
	/// </summary>
	public static void SortTilesByBoardPos(List<MahjongTile> lstTiles)
	{
		lstTiles.Sort(TileBoardPosCompare);

		for (int i = 0; i < lstTiles.Count; i++)
		{
			if (lstTiles[i].compSpriteRenderer == null)
				lstTiles[i].GetComponent<SpriteRenderer>().sortingOrder = i * 3;
			else
				lstTiles[i].spriteOrder = i;
		}
	}

	public static void SortTilesByType(List<MahjongTile> lstTiles)
	{
		lstTiles.Sort(TileTypeCompare);
	}

	public void CancelTilePick()
	{
		MahjongTile tile = MahjongTile.m_lstPickedTile.Count > 0 ? MahjongTile.m_lstPickedTile[MahjongTile.m_lstPickedTile.Count-1] : null;
		if (tile != null)
			tile.HandleMessage(GameMsg.Create(MsgID.GameMsg_CancelPick));
	}

	public void CancelTileHint()
	{
		// Iterating from the end keeps the loop valid if handling the message removes the tile
		// from the hinting list.
		for (int i = MahjongTile.m_lstHintingTile.Count-1; i >= 0; i--)
			MahjongTile.m_lstHintingTile[i].HandleMessage(GameMsg.Create(MsgID.GameMsg_OtherTileMatch));
	}

	public bool PickTile(float fX, float fY)
	{
		Vector2 v = new Vector2(fX, fY);

		MahjongTile pickedTile = MahjongTile.m_lstPickedTile.Count > 0 ? MahjongTile.m_lstPickedTile[MahjongTile.m_lstPickedTile.Count-1] : null;
		// Scanning from the end tests the tiles drawn last first, so with a sorted list the
		// topmost tile under the point wins and only that tile is handled.
		for (int i = m_lstTiles.Count-1; i >= 0; i--)
		{
			MahjongTile tile = m_lstTiles[i];
			if (tile.isPickEnable)
			{
				// hit test (b-box)
				Rect r = new Rect(tile.currentPosition.x - 42f,
								  tile.currentPosition.y - 56f,
								  84f, 112f);
				
				// The box is 84 by 112, centred on the tile's current position.
				if (r.Contains(v))
				{
					if (pickedTile == tile)
					{
						// 현재 Picknig 타일을 한번 더 누른 경우
					}
					else
					if (tile.isOpen)
					{
						// 열린 타일을 선택하여 잡는 경우
						if (pickedTile != null)
						{
							// A second open tile of the same type matches with the picked one; a
							// different type moves the pick to the new tile.
							if (pickedTile.tileType == tile.tileType)
							{
								// 타입이 같다.
								// GameMsg 생성하여 나머지 타일들에 메시지 교환
								tile.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileMatch).SetBooleanParam(true).SetObject(pickedTile));
								pickedTile.HandleMessage(GameMsg.Create(MsgID.GameMsg_TileMatch).SetBooleanParam(false).SetObject(tile));

								CancelTileHint();
							}
							else
							{
								// 타입이 다르다.
								// 타일이 Picking 상태에서 해제, GameMsg 생성하여 메시지 교환
								pickedTile.HandleMessage(GameMsg.Create(MsgID.GameMsg_CancelPick));
								tile.HandleMessage(GameMsg.Create(MsgID.GameMsg_TilePick));
							}
						}
						else
						{
							// 타일을 Picking 하는 경우
							// GameMsg 생성 후 메시지 교환
							tile.HandleMessage(GameMsg.Create(MsgID.GameMsg_TilePick));
						}
					}
					else
					{
						// 닫힌 타일은 Invalid 처리
						// 그리고 옆에 다른 타일들에게도 Invalid를 메세지를 전달 함
						tile.HandleMessage(GameMsg.Create(MsgID.GameMsg_InvalidTilePick));

						// A closed tile also alerts its pickable neighbours on the same layer.
						List<MahjongTile> lstClosedTile = new List<MahjongTile>();
						GetClosedNeighborTile(tile, lstClosedTile);

						for (int j = 0; j < lstClosedTile.Count; j++)
							lstClosedTile[j].HandleMessage(GameMsg.Create(MsgID.GameMsg_InvalidSideTilePick));
					}

					// Open flags are recomputed after any handled hit.
					ModifyTileOpenFlag();
					return true;
				}
			}
		}

		// 아무것도 하지 않은 경우 
		// Picking 중인 타일을 Picking 해지
		if (pickedTile != null)
		{
			// A click that hits no pickable tile drops the current pick.
			pickedTile.HandleMessage(GameMsg.Create(MsgID.GameMsg_CancelPick));
		}

		return false;
	}

	/// <summary>
	/// Collects pickable tiles on the same layer in the same x-2..x+2, y-1..y+1 window that
	/// IsOpenTile uses.
	/// </summary>
	private void GetClosedNeighborTile(MahjongTile node, List<MahjongTile> lstClosedTile)
	{
		for (int i = 0; i < m_lstTiles.Count; i++)
		{
			if ((object)m_lstTiles[i] == (object)node || !m_lstTiles[i].isPickEnable)
				continue;

			if (m_lstTiles[i].boardPos.h != node.boardPos.h)
				continue;

			if (   m_lstTiles[i].boardPos.x >= node.boardPos.x - 2 && m_lstTiles[i].boardPos.x <= node.boardPos.x + 2
				&& m_lstTiles[i].boardPos.y >= node.boardPos.y - 1 && m_lstTiles[i].boardPos.y <= node.boardPos.y + 1)
				lstClosedTile.Add(m_lstTiles[i]);
		}
	}

	public void ModifyLayoutHeight()
	{
		// Stays at least 1 even when there are no live tiles.
		m_nLayoutHeight = 1;
		for (int i = 0; i < m_lstTiles.Count; i++)
		{
			if (m_nLayoutHeight < m_lstTiles[i].boardPos.h + 1)
				m_nLayoutHeight = m_lstTiles[i].boardPos.h + 1;
		}
	}

	/// <summary>
	/// Recomputes isOpen for every live tile against the live list only, so dead tiles never block.
	/// </summary>
	public void ModifyTileOpenFlag()
	{
		// 타일 레이어 체크를 따로 하지 않고 항상 타일 개수에 맞게 조사
		for (int i = 0; i < m_lstTiles.Count; i++)
		{
			if (IsOpenTile(m_lstTiles[i], m_lstTiles))
				m_lstTiles[i].isOpen = true;
			else
				m_lstTiles[i].isOpen = false;
		}
	}
}

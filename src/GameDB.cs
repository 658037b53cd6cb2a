// The levels of the game, in categories, and the level being played.
public class GameDB
{
	/// <summary>
	/// There is one name per category, in the same order as the two outer arrays of m_layoutPos, so
	/// a category index picks both.
	/// </summary>
	public static string[] m_layoutNames = { "Basic", "Pyramid" };

	// x, y, h of each tile in half-tile steps (neighbours in a row are 2 apart in x, rows 2 apart in y).
	private static int[][][] m_layoutPos =
	{
		new int[][]
		{
			// Basic 1 : 12 tiles, 2 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0,
				2,0,1, 4,0,1,
				2,2,1, 4,2,1,
			},
			// Basic 2 : 24 tiles, 2 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0, 8,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0, 8,2,0,
				0,4,0, 2,4,0, 4,4,0, 6,4,0, 8,4,0,
				0,6,0, 2,6,0, 4,6,0, 6,6,0, 8,6,0,
				3,2,1, 5,2,1,
				3,4,1, 5,4,1,
			},
			// Basic 3 : 36 tiles, 3 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0, 8,0,0, 10,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0, 8,2,0, 10,2,0,
				0,4,0, 2,4,0, 4,4,0, 6,4,0, 8,4,0, 10,4,0,
				0,6,0, 2,6,0, 4,6,0, 6,6,0, 8,6,0, 10,6,0,
				2,2,1, 4,2,1, 6,2,1, 8,2,1,
				2,4,1, 4,4,1, 6,4,1, 8,4,1,
				4,2,2, 6,2,2,
				4,4,2, 6,4,2,
			},
		},
		new int[][]
		{
			// Pyramid 1 : 40 tiles, 4 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0, 8,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0, 8,2,0,
				0,4,0, 2,4,0, 4,4,0, 6,4,0, 8,4,0,
				0,6,0, 2,6,0, 4,6,0, 6,6,0, 8,6,0,
				1,1,1, 3,1,1, 5,1,1, 7,1,1,
				1,3,1, 3,3,1, 5,3,1, 7,3,1,
				1,5,1, 3,5,1, 5,5,1, 7,5,1,
				2,2,2, 4,2,2, 6,2,2,
				2,4,2, 4,4,2, 6,4,2,
				3,3,3, 5,3,3,
			},
			// Pyramid 2 : 50 tiles, 4 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0, 8,0,0, 10,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0, 8,2,0, 10,2,0,
				0,4,0, 2,4,0, 4,4,0, 6,4,0, 8,4,0, 10,4,0,
				0,6,0, 2,6,0, 4,6,0, 6,6,0, 8,6,0, 10,6,0,
				1,1,1, 3,1,1, 5,1,1, 7,1,1, 9,1,1,
				1,3,1, 3,3,1, 5,3,1, 7,3,1, 9,3,1,
				1,5,1, 3,5,1, 5,5,1, 7,5,1, 9,5,1,
				2,2,2, 4,2,2, 6,2,2, 8,2,2,
				2,4,2, 4,4,2, 6,4,2, 8,4,2,
				3,3,3, 5,3,3, 7,3,3,
			},
			// Pyramid 3 : 90 tiles, 4 layers
			new int[] {
				0,0,0, 2,0,0, 4,0,0, 6,0,0, 8,0,0, 10,0,0, 12,0,0, 14,0,0, 16,0,0, 18,0,0,
				0,2,0, 2,2,0, 4,2,0, 6,2,0, 8,2,0, 10,2,0, 12,2,0, 14,2,0, 16,2,0, 18,2,0,
				0,4,0, 2,4,0, 4,4,0, 6,4,0, 8,4,0, 10,4,0, 12,4,0, 14,4,0, 16,4,0, 18,4,0,
				0,6,0, 2,6,0, 4,6,0, 6,6,0, 8,6,0, 10,6,0, 12,6,0, 14,6,0, 16,6,0, 18,6,0,
				1,1,1, 3,1,1, 5,1,1, 7,1,1, 9,1,1, 11,1,1, 13,1,1, 15,1,1, 17,1,1,
				1,3,1, 3,3,1, 5,3,1, 7,3,1, 9,3,1, 11,3,1, 13,3,1, 15,3,1, 17,3,1,
				1,5,1, 3,5,1, 5,5,1, 7,5,1, 9,5,1, 11,5,1, 13,5,1, 15,5,1, 17,5,1,
				2,2,2, 4,2,2, 6,2,2, 8,2,2, 10,2,2, 12,2,2, 14,2,2, 16,2,2,
				2,4,2, 4,4,2, 6,4,2, 8,4,2, 10,4,2, 12,4,2, 14,4,2, 16,4,2,
				3,3,3, 5,3,3, 7,3,3, 9,3,3, 11,3,3, 13,3,3, 15,3,3,
			},
		},
	};

	/// <summary>
	/// The layouts are indexed [category][level] and have the same shape as m_layoutPos. They are
	/// filled once in the constructor.
	/// </summary>
	private LayoutData[][] m_layouts;
	/// <summary>
	/// The setters of playingCategory and playingLevel take any value. An index out of range only
	/// fails later, when GetPlayingLayout or GetLayoutCount indexes the arrays.
	/// </summary>
	private int m_nPlayingCategory = 0;
	private int m_nPlayingLevel = 0;

	private static GameDB m_instance = null;
	public static GameDB GetInstance()
	{
		if (m_instance == null)
			m_instance = new GameDB();
		return m_instance;
	}

	/// <summary>
	/// Each flat array is handed to LayoutData, which keeps that array itself and counts three ints
	/// per tile. For example, Basic 3 holds 108 ints, which gives 36 tiles with a top layer of 2.
	/// </summary>
	private GameDB()
	{
		m_layouts = new LayoutData[m_layoutPos.Length][];
		for (int i = 0; i < m_layoutPos.Length; i++)
		{
			m_layouts[i] = new LayoutData[m_layoutPos[i].Length];
			for (int j = 0; j < m_layoutPos[i].Length; j++)
				m_layouts[i][j] = new LayoutData(m_layoutPos[i][j]);
		}
	}

	public int categoryCount
	{
		get { return m_layouts.Length; }
	}

	public int playingCategory
	{
		get { return m_nPlayingCategory; }
		set { m_nPlayingCategory = value; }
	}

	public int playingLevel
	{
		get { return m_nPlayingLevel; }
		set { m_nPlayingLevel = value; }
	}

	public int playingCategoryLevelCount
	{
		get { return GetLayoutCount(m_nPlayingCategory); }
	}

	public int GetLayoutCount(int nCategoryIndex)
	{
		return m_layouts[nCategoryIndex].Length;
	}

	/// <summary>
	/// Each level counts for three stars, so the three Pyramid levels give 9.
	/// </summary>
	public int GetLayoutStarCount(int nCategoryIndex)
	{
		return GetLayoutCount(nCategoryIndex) * 3;
	}

	public LayoutData GetLayout(int nCategoryIndex, int nLevelIndex)
	{
		return m_layouts[nCategoryIndex][nLevelIndex];
	}

	public LayoutData GetPlayingLayout()
	{
		return GetLayout(m_nPlayingCategory, m_nPlayingLevel);
	}

	/// <summary>
	/// This returns the same value as playingCategoryLevelCount.
	/// </summary>
	public int GetPlayingLayoutCount()
	{
		return GetLayoutCount(m_nPlayingCategory);
	}

	// The first level without a score, in category then level order; the very first when all have one.
	public void SetPlayingLevelWithMinimumUnPlayedGame()
	{
		for (int i = 0; i < categoryCount; i++)
		{
			for (int j = 0; j < GetLayoutCount(i); j++)
			{
				// If all three Basic levels have a score but Pyramid 1 has none, the search stops
				// here with category 1 and level 0.
				if (PlayerInfo.GetInstance().GetScoreData(i, j) == null)
				{
					m_nPlayingCategory = i;
					m_nPlayingLevel = j;
					return;
				}
			}
		}

		// This is reached only when every level of every category has a score.
		m_nPlayingCategory = 0;
		m_nPlayingLevel = 0;
	}
}

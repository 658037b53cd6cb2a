/*
 * Holds scene-assigned references to forms, popups, board parts, particles and icon sprites, found
 * through a lazily cached lookup of the object named ResourceManager. It also cuts tile and
 * minimap sprites at runtime from atlas textures under Resources. One tileset and one minimap
 * category are loaded at a time. Asking for a different one destroys the old sprites and frees
 * unused assets before loading, and the loaded index is remembered so a repeat request for the
 * same one does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ResourceManager : MonoBehaviour
{
	public GameForm m_gameForm;
	public TitleForm m_titleForm;

	public StageListItem m_stageListItem;
	public StarGageControl m_starGageControl;
	public Toggle m_btnToggleHighlight;
	public NotifyText m_simpleNoMoveMove;
	public MatchPairControl m_matchPairControl;
	public TimeControl m_timeControl;

	public StageListPopup m_stageListPopup;
	public OptionPopup m_optionPopup;
	public NoMoreMovePopup m_noMoreMovePopup;
	public ReviewPopup m_reviewPopup;
	public ResetAlertPopup m_resetAlertPopup;
	public ResultPopup m_resultPopup;
	public PausePopup m_pausePopup;
	public HelpPopup m_helpPopup;

	public GameBoard m_gameBoard;
	public MahjongTile m_mahjongTile;
	public BackgroundManager m_backgroundManager;

	public PocketButtonContainer m_gameMenuButtonGroup;
	public PocketButtonContainer m_controlMenuButtonGroup;

	public SpriteRenderer m_sprHintTile;
	public ParticleSystem m_ptcTileTail;
	public ParticleSystem m_ptcTilePickOneShot;
	public ParticleSystem m_ptcTilePickLoop;
	public ParticleSystem m_ptcMatch;
	public ParticleSystem m_ptcResultFireWork;
	public ParticleSystem m_ptcStarGageTwinkle;

	/// <summary>
	/// One icon per layout category, sized from GameDB's layout name table.
	/// </summary>
	public Sprite[] m_sprCategoryIcon = new Sprite[GameDB.m_layoutNames.Length];
	public Sprite[] m_sprCategoryAwardMark = new Sprite[2];
	public Sprite[] m_sprLevelStar = new Sprite[2];

	private static ResourceManager m_instance = null;
	// Constructor
	private ResourceManager() { }
	public static ResourceManager GetInstance()
	{
		// Found by object name on the first call and cached after that, so the scene must contain
		// an object with that exact name.
		if (m_instance == null)
			m_instance = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		return m_instance;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}


	private int m_nLoadedTileIndex = -1;
	private List<Sprite> m_lstTileSprite = new List<Sprite>();
	public void LoadTileSprites(int nForceLoadIndex = -1)
    {
        int nTileIndex = GameOption.GetInstance().tileIndex;
		if (nForceLoadIndex != -1)
            nTileIndex = nForceLoadIndex;

        // A tile index of 0 selects the random tileset stored in the options. A forced index
        // overrides the saved choice first, so forcing 0 also ends up random.
        if (nTileIndex == 0)
	        nTileIndex = GameOption.GetInstance().randomTileIndex;

        if (nTileIndex != m_nLoadedTileIndex)
        {
	        UnLoadTileSprites();

	        string path = "Images/Tiles/Tile" + nTileIndex;
	        Texture2D tex = Resources.Load<Texture2D>(path);

	        // The atlas holds 43 cells, 7 per row, on a 130-pixel pitch with 128-pixel cells. For
	        // cell 10: x = 3*130 = 390, y = 1*130 = 130. Rect y counts from the texture's bottom
	        // edge, as Sprite.Create expects.
	        for (int ii = 0; ii < 43; ii++)
	        {
		        int xx = ii % 7 * 130;
		        int yy = ii / 7 * 130;

		        Sprite spr = Sprite.Create(tex,
			        new Rect(xx, yy, 128, 128),
			        new Vector2(0.328f, 0.5625f),
			        1,
			        0,
			        SpriteMeshType.Tight);
		        spr.name = "tile" + ii;
		        spr.texture.filterMode = FilterMode.Bilinear;
		        m_lstTileSprite.Add(spr);
	        }
	        m_nLoadedTileIndex = nTileIndex;
	        // The chosen set is written back to the options as the last one played.
	        GameOption.GetInstance().lastPlayingTileset = m_nLoadedTileIndex;
        }
	}

	public void UnLoadTileSprites()
	{
		for (int ii = 0; ii < m_lstTileSprite.Count; ii++)
			Destroy(m_lstTileSprite[ii]);
		m_nLoadedTileIndex = -1;
		m_lstTileSprite.Clear();
		// The sprites are destroyed one by one, but the atlas texture is only released once
		// UnloadUnusedAssets finds nothing still using it.
		Resources.UnloadUnusedAssets();
	}

	public int loadedTileIndex
	{
		get
		{
			return m_nLoadedTileIndex;
		}
	}
	public Sprite GetTileSprite(int nTileType, int nSubTileType)
	{
		if (m_lstTileSprite.Count == 0)
			LoadTileSprites();

		// Seasons and flowers share one block of sprites. A season's sub type is added to the
		// TYPE_SEASON slot, and flowers start 4 slots later. Every other type indexes the list
		// directly by its value.
		if (nTileType == (int)MahjongTileType.TYPE_SEASON)
			return m_lstTileSprite[(int)MahjongTileType.TYPE_SEASON + nSubTileType];
		else if (nTileType == (int)MahjongTileType.TYPE_FLOWER)
			return m_lstTileSprite[(int)MahjongTileType.TYPE_SEASON + 4 + nSubTileType];
		else
			return m_lstTileSprite[nTileType];
	}

	private int m_nLoadedMinimapIndex = -1;
	public List<Sprite> m_lstMinimapSprite = new List<Sprite>();
	public void LoadMinimapSprites(int nCategoryIndex)
	{
		if (nCategoryIndex == -1)
			return;

		if (nCategoryIndex != m_nLoadedMinimapIndex)
		{
			UnLoadMinimapSprites();

			string path = "Images/Minimap/" + GameDB.m_layoutNames[nCategoryIndex] + "_merge";
			Texture2D tex = Resources.Load<Texture2D>(path);

			// Cells sit 16 per row, on a 64-pixel horizontal and 102-pixel vertical pitch, each
			// 61x100. The y value is flipped to count from the top. For level 17: x = 64, and rect
			// y = height - 102 - 100.
			for (int ii = 0; ii < GameDB.GetInstance().GetLayoutCount(nCategoryIndex); ii++)
			{
				int xx = ii % 16 * 64;
				int yy = ii / 16 * 102;

				Sprite spr = Sprite.Create(tex,
					new Rect(xx, tex.height - yy - 100, 61, 100),
					new Vector2(0.5f, 0.5f),
					1,
					0,
					SpriteMeshType.Tight);
				spr.name = "minimap" + ii;
				spr.texture.filterMode = FilterMode.Bilinear;
				m_lstMinimapSprite.Add(spr);
			}
			m_nLoadedMinimapIndex = nCategoryIndex;
		}
	}
	public void UnLoadMinimapSprites()
	{
		for (int ii = 0; ii < m_lstMinimapSprite.Count; ii++)
			Destroy(m_lstMinimapSprite[ii]);
		m_nLoadedMinimapIndex = -1;
		m_lstMinimapSprite.Clear();
		Resources.UnloadUnusedAssets();
	}
	public Sprite GetMinimapSprite(int nLevel)
	{
		// When nothing is loaded the stored index is -1, so this reload returns at once and the
		// method yields null rather than loading.
		if (m_lstMinimapSprite.Count == 0)
			LoadMinimapSprites(m_nLoadedMinimapIndex);

		if (m_lstMinimapSprite.Count > 0)
			return m_lstMinimapSprite[nLevel];
		else
			return null;
	}
}

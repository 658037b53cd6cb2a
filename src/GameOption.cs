/*
 * The player's settings. They are loaded from the save file at first use and written back each
 * time one is set, the way SocialManager keeps its SaveData. An index of 0 for the background or
 * the tile set means a random one, drawn each time randomBackgroundIndex or randomTileIndex is read.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class GameOption
{
    /// <summary>
    /// BinaryFormatter writes this whole object to option.sav and reads it back into this class, so
    /// its fields and their types make up the file's layout.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public float m_fBackgroundSoundRatio;
        public float m_fEffectSoundRatio;
        public float m_fTileShadowRatio;
        public bool m_bUseAutoZoomIn;
        public bool m_bUseDefaultHighlight;
        public bool m_bUseMatchAnimation;
        public bool m_bUseAutoReshuffle;
        public bool m_bShowGage;
        public bool m_bShowPair;
        public bool m_bShowTime;
        public LanguageType m_languageType;
        public int m_nBackgroundIndex;
        public int m_nTileIndex;
        public int m_nLastPlayingTileset;
        public BoardInAnimationType m_boardInAnimationType;
        public BoardOutAnimationType m_boardOutAnimationType;
        public BoardShuffleAnimationType m_boardShuffleAnimationType;

        /// <summary>
        /// A new SaveData starts at the defaults through Reset. BinaryFormatter builds a loaded
        /// object without running this constructor, so a loaded SaveData holds only what the file
        /// held.
        /// </summary>
        public SaveData()
        {
            Reset();
        }

        public void Reset()
        {
            m_fBackgroundSoundRatio = 1.0f;
            m_fEffectSoundRatio = 1.0f;
            m_fTileShadowRatio = 0.5f;
            m_bUseAutoZoomIn = true;
            m_bUseDefaultHighlight = false;
            m_bUseMatchAnimation = true;
            m_bUseAutoReshuffle = false;
            m_bShowGage = true;
            m_bShowPair = true;
            m_bShowTime = true;
            m_languageType = LanguageType.Language_English;
            m_nBackgroundIndex = 0;
            m_nTileIndex = 0;
            m_nLastPlayingTileset = 0;
            m_boardInAnimationType = BoardInAnimationType.AnimationRandom;
            m_boardOutAnimationType = BoardOutAnimationType.AnimationRandom;
            m_boardShuffleAnimationType = BoardShuffleAnimationType.AnimationRandom;
        }
    }

    // Backgrounds bg1..bg14 that BackgroundManager loads, and tile sets Tile1..TileN that
    // ResourceManager loads (the options popup offers one toggle for each, after the random one).
    public const int BackgroundCount = 14;
    /// <summary>
    /// randomTileIndex draws only from 1 to this value, and randomBackgroundIndex only from 1 to
    /// BackgroundCount.
    /// </summary>
    public const int TileSetCount = 4;

    private const string SaveFileName = "option.sav";
    /// <summary>
    /// The temporary name is used only inside SaveToFile. A leftover option.tmp is overwritten by
    /// the next File.Create.
    /// </summary>
    private const string SaveFileNameTemp = "option.tmp";

    private SaveData m_saveData = new SaveData();

    private static GameOption m_instance = null;
    private GameOption() { }
    public static GameOption GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameOption();
            // m_instance is set before loading. If Deserialize throws on a damaged file, the
            // exception leaves the first GetInstance, and a later call returns this instance with
            // the field initialiser's defaults.
            if (!m_instance.LoadFromFile())
            {
                // With no save file, Reset only repeats the defaults that the new SaveData already
                // holds.
                m_instance.m_saveData.Reset();
            }
        }
        return m_instance;
    }

    private bool LoadFromFile()
    {
        string url = GameUtil.GetSaveFileNameWithPath(SaveFileName);

        if (File.Exists(url))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(url, FileMode.Open))
                m_saveData = (GameOption.SaveData)(bf.Deserialize(file));

            return true;
        }
        return false;
    }

    private void SaveToFile()
    {
        // Written to a temporary file first, which then replaces the save file.
        BinaryFormatter bf = new BinaryFormatter();
        // If serializing throws, the old option.sav is still in place.
        using (FileStream file = File.Create(GameUtil.GetSaveFileNameWithPath(SaveFileNameTemp)))
            bf.Serialize(file, m_saveData);

        // File.Move throws when the destination exists, so the old file goes first. File.Delete of
        // a missing file does nothing, which covers the first save. If the move fails after this
        // delete, only option.tmp remains, and LoadFromFile does not read it, so the defaults come
        // back.
        File.Delete(GameUtil.GetSaveFileNameWithPath(SaveFileName));
        File.Move(GameUtil.GetSaveFileNameWithPath(SaveFileNameTemp), GameUtil.GetSaveFileNameWithPath(SaveFileName));
    }

    public float backgroundSoundRatio
    {
        get { return m_saveData.m_fBackgroundSoundRatio; }
        // The ratio is kept as given, with no range check. SoundManager is told only after the
        // value is stored and written.
        set
        {
            m_saveData.m_fBackgroundSoundRatio = value;
            SaveToFile();
            SoundManager.GetInstance().BGMVolumeModified();
        }
    }

    public float effectSoundRatio
    {
        get { return m_saveData.m_fEffectSoundRatio; }
        set
        {
            m_saveData.m_fEffectSoundRatio = value;
            SaveToFile();
            SoundManager.GetInstance().EFMVolumeModified();
        }
    }

    public float tileShadowRatio
    {
        get { return m_saveData.m_fTileShadowRatio; }
        // Each setter rewrites the whole file, so setting five options writes it five times.
        set { m_saveData.m_fTileShadowRatio = value; SaveToFile(); }
    }

    public bool useAutoZoomIn
    {
        get { return m_saveData.m_bUseAutoZoomIn; }
        set { m_saveData.m_bUseAutoZoomIn = value; SaveToFile(); }
    }

    public bool useDefaultHighlight
    {
        get { return m_saveData.m_bUseDefaultHighlight; }
        set { m_saveData.m_bUseDefaultHighlight = value; SaveToFile(); }
    }

    public bool useMatchAnimation
    {
        get { return m_saveData.m_bUseMatchAnimation; }
        set { m_saveData.m_bUseMatchAnimation = value; SaveToFile(); }
    }

    public bool useAutoReshuffle
    {
        get { return m_saveData.m_bUseAutoReshuffle; }
        set { m_saveData.m_bUseAutoReshuffle = value; SaveToFile(); }
    }

    public bool showGage
    {
        get { return m_saveData.m_bShowGage; }
        set { m_saveData.m_bShowGage = value; SaveToFile(); }
    }

    public bool showPair
    {
        get { return m_saveData.m_bShowPair; }
        set { m_saveData.m_bShowPair = value; SaveToFile(); }
    }

    public bool showTime
    {
        get { return m_saveData.m_bShowTime; }
        set { m_saveData.m_bShowTime = value; SaveToFile(); }
    }

    public LanguageType languageType
    {
        set { m_saveData.m_languageType = value; SaveToFile(); }
    }

    public int backgroundIndex
    {
        get { return m_saveData.m_nBackgroundIndex; }
        set { m_saveData.m_nBackgroundIndex = value; SaveToFile(); }
    }

    public int tileIndex
    {
        get { return m_saveData.m_nTileIndex; }
        set { m_saveData.m_nTileIndex = value; SaveToFile(); }
    }

    public int lastPlayingTileset
    {
        get { return m_saveData.m_nLastPlayingTileset; }
        set { m_saveData.m_nLastPlayingTileset = value; SaveToFile(); }
    }

    /// <summary>
    /// The three animation types have no setters here. They hold Reset's AnimationRandom or
    /// whatever the save file held.
    /// </summary>
    public BoardInAnimationType boardInAnimationType
    {
        get { return m_saveData.m_boardInAnimationType; }
    }

    public BoardOutAnimationType boardOutAnimationType
    {
        get { return m_saveData.m_boardOutAnimationType; }
    }

    public BoardShuffleAnimationType boardShuffleAnimationType
    {
        get { return m_saveData.m_boardShuffleAnimationType; }
    }

    public int randomBackgroundIndex
    {
        // Random.Range with int arguments leaves out the upper bound, so this gives 1 to 14 and
        // never 0, the value that means random.
        get { return Random.Range(1, BackgroundCount + 1); }
    }

    public int randomTileIndex
    {
        // This gives 1 to 4, drawn anew on every read, so two reads can name different tile sets.
        get { return Random.Range(1, TileSetCount + 1); }
    }
}

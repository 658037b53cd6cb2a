/*
 * Holds the play state of one board. A gauge starts full, drains as time passes, loses fixed
 * fractions for hints and shuffles, and gains a fraction per tile match. Clear time and the undo,
 * hint and shuffle counters are kept next to it. Update must be called with elapsed seconds to
 * drive the drain and the clock, and every gauge change goes through IncreaseGageRatio. Score and
 * stars are computed from the current gauge and clear time each time they are read, not stored.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BoardData
{
    public const float HintPenaltyRatio                 = -0.05f;
    public const float ShufflePenaltyRatio              = -0.20f;
    public const float TileMatchIncreaseRatio           = 0.02f;
    /// <summary>
    /// Seconds for a full gauge to drain with highlighting off; 126 seconds applies when it is on,
    /// so highlighting drains faster.
    /// </summary>
    public const float BaseGageDecreaseTime             = 180.0f;
    public const float HighlightGageDecreaseTime        = 126.0f;
	/// <summary>
	/// Ascending thresholds, one per star: a gauge of 0.4 passes 0.1 and 0.35 but not 0.6, earning
	/// two stars.
	/// </summary>
	public static float[] StarPosInGage 				= new float[]{ 0.1f, 0.35f, 0.6f };

    int                                 m_nCategoryIndex;
    int                                 m_nLevelIndex;
    float                               m_fGageRatio;         // 0.0 ~ 1.0
    float                               m_fClearTime;         // seconds
    int                                 m_nUndoCount;
    int                                 m_nShuffleCount;
    int                                 m_nHintCount;
    bool                                m_bTileHighlightOn;
    public LayoutData                   m_layoutData;
    public MahjongTile.TileData[]       m_tileDataArray;
    
    public BoardData()
    {
        Reset();
    }

    public int categoryIndex { get { return m_nCategoryIndex; } set { m_nCategoryIndex = value; } }
    public int levelIndex    { get { return m_nLevelIndex;    } set { m_nLevelIndex = value;    } }
    public float gageRatio   { get { return m_fGageRatio; } }
    public void IncreaseGageRatio(float fDegree)
    {
        m_fGageRatio += fDegree;
        // Every gauge change funnels through here, bounded to 0..1 as the field comment states, so
        // penalties and refills combine on one value.
        GameUtil.FloatGuardRange( ref m_fGageRatio, 0.0f, 1.0f );
    }
    public float clearTime  { get { return m_fClearTime; } }
    public void IncreaseClearTime(float fDTime)
    {
        m_fClearTime += fDTime;
        // Floors the clock at zero so a negative delta can never leave a negative clear time.
        if (m_fClearTime < 0.0f)
        {
            m_fClearTime = 0.0f;
        }
    }
    public int undoCount     { get { return m_nUndoCount;     } }
    public void IncreaseUndoCount()
    {
        m_nUndoCount++;
    }
    public int shuffleCount  
    { 
        get { return m_nShuffleCount; }
    }
    public void IncreaseShuffleCount()
    {
        m_nShuffleCount++;
    }
    public int hintCount  
    { 
        get { return m_nHintCount; }
    }
    public void IncreaseHintCount()
    {
        m_nHintCount++;
    }
    public int currentScore 
    { 
        get { return GetGageScore() + GetTimeScore(); } 
    }
    int GetGageScore()
    {
        // Gauge share of the score, at most 7000: a gauge of 0.5 gives 3500.
        int nScore = (int)(7000.0f * this.m_fGageRatio);
        GameUtil.IntGuardRange( ref nScore, 0, 7000 );
        return nScore;
    }

    int GetTimeScore()
    {
        // Each second costs 10 points: 150 s gives 1500, and from 300 s on the raw value is zero
        // or below before the guard.
        int nScore = (int)(3000.0f - this.m_fClearTime * 10.0f);
        GameUtil.IntGuardRange( ref nScore, 0, 3000 );
        return nScore;
    }
    public bool tileHighlightOn
    {
        get { return m_bTileHighlightOn; }
        set { m_bTileHighlightOn = value; }
    }

    public void Reset()
    {
        m_nCategoryIndex = 0;
        m_nLevelIndex    = 0;
        // The gauge starts full, so a fresh board reads three stars.
        m_fGageRatio     = 1.0f;
        m_fClearTime     = 0.0f;
        m_nUndoCount     = 0;
        m_nShuffleCount  = 0;
        m_nHintCount     = 0;
        m_tileDataArray  = null;
        m_bTileHighlightOn = true;
    }
    public int starCount
    {
        get
        {
            int nStarCount=0;
            for (int i=0; i<3; i++)
            {
                if ( gageRatio >= BoardData.StarPosInGage[i] ) {
                    nStarCount++;
                }
            }
            return nStarCount;
        }
    }
    public void Update( float fDTime )
    {
        IncreaseClearTime( fDTime ); // updateTime
        // With highlighting on, one second drains 1/126, about 0.0079, versus 1/180 when off.
        float fGageDecTime = this.m_bTileHighlightOn ? BoardData.HighlightGageDecreaseTime : BoardData.BaseGageDecreaseTime;
        IncreaseGageRatio( -fDTime/fGageDecTime ); // gage 감소.
    }
    public void AddUndoCount()
    {
        IncreaseUndoCount();
    }
    public void AddHintCount()
    {
        IncreaseHintCount();
        IncreaseGageRatio( BoardData.HintPenaltyRatio );
    }
    public void AddShuffleCount( bool bApplyGage )
    {
        IncreaseShuffleCount();
        if ( bApplyGage ) {
            IncreaseGageRatio( BoardData.ShufflePenaltyRatio );
        }
    }
    public void MatchTile()
    {
        // Each match adds 0.02 to the gauge.
        IncreaseGageRatio( BoardData.TileMatchIncreaseRatio );
    }
}

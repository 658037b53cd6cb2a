// The result of one finished level, kept per category by PlayerInfo.
[System.Serializable]
public class ScoreData
{
	public int		m_nLevel;
	public int		m_nStarCount;
	public int		m_nUserScore;
	public float	m_fClearTime;

	public ScoreData(BoardData boardData)
	{
		m_nLevel = boardData.levelIndex;
		m_nStarCount = boardData.starCount;
		m_nUserScore = boardData.currentScore;
		m_fClearTime = boardData.clearTime;
	}
}

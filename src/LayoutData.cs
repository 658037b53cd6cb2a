// Where the tiles of one level stand: x, y, h of each tile in turn (three ints a tile).
[System.Serializable]
public class LayoutData
{
	public int		m_nNodeCount;
	public int		m_nMaxLayer;
	public int[]	m_boardPos;

	public LayoutData(int[] boardPos)
	{
		m_boardPos = boardPos;
		m_nNodeCount = boardPos.Length / 3;
		m_nMaxLayer = 0;
		for (int i = 0; i < m_nNodeCount; i++)
		{
			if (m_nMaxLayer < boardPos[i * 3 + 2])
				m_nMaxLayer = boardPos[i * 3 + 2];
		}
	}
}

// A tile's place on the board in half-tile steps: x across, y down, h the layer.
[System.Serializable]
public class BoardPos
{
	public int x;
	public int y;
	public int h;

	public BoardPos()
	{
	}

	public BoardPos(BoardPos other)
	{
		Set(other);
	}

	public void Set(int posX, int posY, int posH)
	{
		x = posX;
		y = posY;
		h = posH;
	}

	public void Set(BoardPos other)
	{
		Set(other.x, other.y, other.h);
	}
}

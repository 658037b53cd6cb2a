// Tile types that have four pictures each (sub types 0 to 3); the others have one.
public enum MahjongTileType
{
	TYPE_SEASON = 35,
	TYPE_FLOWER = 36,
}

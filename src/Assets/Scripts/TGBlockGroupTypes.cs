// Types 0 to 7 are the shapes that SortShapedPrefabs looks for; 8 and 9 the specials, stone when not moveable.
public enum TGBlockGroupTypes
{
	BLOCKGROUP_ALIGNED_ROW_COL_START = 7,
	BLOCKGROUP_MOVEABLE_START = 8,
	BLOCKGROUP_MOVEABLE_END = 9
}

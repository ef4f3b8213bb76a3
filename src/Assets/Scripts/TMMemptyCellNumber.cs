// What a cell of the level creator's matrix holds.
public enum TMMemptyCellNumber
{
	/// <summary>
	/// Fixed numbers, so a cell converts to and from 0 and 1.
	/// </summary>
	EMPTY = 0,
	OCCUPIED = 1
}

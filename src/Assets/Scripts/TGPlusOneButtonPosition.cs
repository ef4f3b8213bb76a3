/// <summary>
/// Placement for the +1 button; its one value, TOP_LEFT, is 0.
/// </summary>
public enum TGPlusOneButtonPosition
{
	TOP_LEFT
}

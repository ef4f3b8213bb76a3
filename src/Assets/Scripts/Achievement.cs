/// <summary>
/// Plain data: the number of wins needed and an achievement's identifier.
/// </summary>
public class Achievement
{
	public int m_winsRequired;
	public string m_achievementId;
}

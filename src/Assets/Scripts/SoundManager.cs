using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class SoundManager
{
	// The player's sound preference: on unless turned off.
	public static bool IsSoundEnabled()
	{
		return PlayerPrefs.GetBool("SoundEnabled", true);
	}
}

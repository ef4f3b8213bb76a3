public class TGUnityUtilities
{
	// A random number from min to max, both included.
	public static int RandomNumber(int min, int max)
	{
		// Unity's int Range excludes its upper bound, so +1 includes max: (1, 3) gives 1, 2 or 3.
		return UnityEngine.Random.Range(min, max + 1);
	}
}

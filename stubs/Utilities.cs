// Stand-in for the Utilities plug-in (the phone's +1 button, store page, share sheet and analytics session): it prints
// what it is asked.
using UnityEngine;

public static class Utilities
{
	public static void EnablePlusOneButton(bool enable, int size, int x, int y, int position)
	{
		Debug.Log("Utilities: +1 button " + (enable ? "on" : "off"));
	}

	public static void GotoRating()
	{
		Debug.Log("Utilities: open the store page to rate");
	}

	public static void Share(string message)
	{
		Debug.Log("Utilities: share \"" + message + "\"");
	}

	public static void EndSessionLog()
	{
		Debug.Log("Utilities: end session log");
	}
}

using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts with no preferences and nothing sent, builds its scene as the example does and reads what it printed.
public abstract class SceneTest : IDisposable
{
	protected StringWriter m_output = new StringWriter();
	/// <summary>
	/// Kept so Dispose can restore them; UseDecimalComma changes the culture for the rest of the
	/// test's thread.
	/// </summary>
	TextWriter m_console = Console.Out;
	CultureInfo m_culture = CultureInfo.CurrentCulture;

	protected SceneTest()
	{
		// Set before the first PlayerPrefs use, which loads this file, so the tests read and write
		// only the temp copy.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "FillBlocksTests", "PlayerPrefs.txt"));
		PlayerPrefs.DeleteAll();
		// MPServices is one shared instance, so the last test's delegate, messages and
		// achievements are dropped here.
		MPServices.Instance.SetDelegateClass("");
		MPServices.Instance.m_sentMessages.Clear();
		MPServices.Instance.m_unlockedAchievements.Clear();
		// Everything printed lands in m_output, which the tests search for plug-in and scene
		// lines.
		Console.SetOut(m_output);
	}

	public void Dispose()
	{
		Console.SetOut(m_console);
		CultureInfo.CurrentCulture = m_culture;
	}

	// As on a device whose locale writes 1.234,5.
	protected static void UseDecimalComma()
	{
		// Only the separators differ from invariant, so 1.5 formats as "1,5".
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
	}

	protected static void Start(string scene, params string[] settings)
	{
		Assert.True(Host.Start(scene, settings));
	}

	// False when the run ended on a scene that this code doesn't hold.
	protected static bool Run(params string[] events)
	{
		// Stops at the first event that ends on a scene this code doesn't hold; later events are
		// not run.
		foreach (string e in events)
			if (!Host.Event(e))
				return false;
		return true;
	}

	protected static string Pixels(float x, float y)
	{
		// 100 pixels a unit with world (0, 0) at pixel (320, 480): (-2.9, 0.3) gives "30 510";
		// invariant, so no comma under UseDecimalComma.
		return string.Format(CultureInfo.InvariantCulture, "{0} {1}", x * 100 + 320, y * 100 + 480);
	}

	// Drags a group by its origin block to the world point.
	protected static bool Drag(string group, float x, float y)
	{
		Vector3 from = Position(group);
		// Callers assert right after, so 0.6 s of game time follows the release.
		return Run("down " + Pixels(from.x, from.y), "move " + Pixels(x, y), "up " + Pixels(x, y), "wait 0.6");
	}

	protected static bool Press(string button)
	{
		Vector3 at = Position(button);
		return Run("down " + Pixels(at.x, at.y), "up " + Pixels(at.x, at.y));
	}

	protected static Vector3 Position(string name)
	{
		return GameObject.Find(name).transform.position;
	}

	protected static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	protected static bool Opened(string screen)
	{
		// Screens are instantiated, and Unity names each copy with a "(Clone)" suffix.
		return GameObject.Find(screen + "(Clone)") != null;
	}

	protected static void AssertAt(float x, float y, string group)
	{
		Vector3 p = Position(group);
		Assert.True(Math.Abs(p.x - x) < 0.001f && Math.Abs(p.y - y) < 0.001f, group + " is at " + p.x + ", " + p.y);
	}
}

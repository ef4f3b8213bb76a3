// The host's part, which Unity's player does on the phone: it builds a scene, applies the settings, runs the frames,
// hands in the events, loads the scene that Application.LoadLevel asks for, and prints what the player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public static class Host
{
	public static MonoBehaviour s_controller;
	static string[] s_settings;
	static Dictionary<UnityEngine.Object, string> s_shown = new Dictionary<UnityEngine.Object, string>();

	// NAME=VALUE: a name starting with m_ sets that public field of the scene's controller; any other is saved as a
	// preference first, as the Menu and LevelSelection scenes would.
	public static bool Start(string scene, string[] settings)
	{
		s_settings = settings;
		foreach (string setting in settings)
		{
			string[] pair = setting.Split('=', 2);
			int number;
			float real;
			bool flag;
			if (pair[0].StartsWith("m_"))
				continue;
			if (int.TryParse(pair[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				PlayerPrefs.SetInt(pair[0], number);
			else if (float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				PlayerPrefs.SetFloat(pair[0], real);
			else if (bool.TryParse(pair[1], out flag))
				PlayerPrefs.SetBool(pair[0], flag);
			else
				PlayerPrefs.SetString(pair[0], pair[1]);
		}
		PlayerPrefs.Flush();
		return Load(scene);
	}

	// Builds the scene anew with the same settings and runs its first frame; false for a scene that this code doesn't hold.
	static bool Load(string scene)
	{
		Engine.Clear();
		s_shown.Clear();
		if (scene == "GamePlay")
			s_controller = Scenes.GamePlay();
		else if (scene == "PackageLevel")
			s_controller = Scenes.PackageLevel();
		else
		{
			Console.WriteLine("= scene " + scene + " is not in this code: the run ends");
			return false;
		}
		Console.WriteLine("= scene " + scene);
		foreach (string setting in s_settings)
		{
			string[] pair = setting.Split('=', 2);
			System.Reflection.FieldInfo field = s_controller.GetType().GetField(pair[0]);
			if (field != null)
				field.SetValue(s_controller, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
		}
		return Frames(1);
	}

	// Runs one event and at least one frame; false when the run ends.
	public static bool Event(string line)
	{
		string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		int frames = 1;
		if (words.Length == 0)
			return true;
		if (words[0] == "down" || words[0] == "move" || words[0] == "up")
		{
			Engine.s_mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
			Engine.s_bMouseDown = words[0] == "down";
			Engine.s_bMouseUp = words[0] == "up";
		}
		else if (words[0] == "key")
			Engine.s_keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
		else if (words[0] == "wait")
			frames = Math.Max(1, (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.s_frameTime));
		else if (words[0] == "send")
			Send(words[1], words.Length > 2 ? words[2] : "");
		else if (words[0] == "level")
			Console.WriteLine(((LevelInfo)s_controller).GetAsString());
		else
			Console.WriteLine("= unknown event: " + line);
		return Frames(frames);
	}

	// The multiplayer plug-in calls the method on its delegate object; with none, the scene's controller gets it, standing
	// in for the screens that this code doesn't hold (pause, sound settings, invitation button).
	static void Send(string methodName, string value)
	{
		if (GameObject.Find(MPServices.Instance.m_delegateName) != null)
			MPServices.Instance.CallDelegate(methodName, value);
		else
			s_controller.gameObject.SendMessage(methodName, value);
	}

	static bool Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
			if (Engine.s_levelToLoad != null)
			{
				Show();
				return Load(Engine.s_levelToLoad);
			}
		}
		Show();
		return true;
	}

	public static void Quit()
	{
		foreach (UnityEngine.Object behaviour in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			Engine.Call(behaviour, "OnApplicationQuit", null);
	}

	// Prints what changed on screen: the groups' positions, the texts, and the screens opened.
	static void Show()
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Component)))
		{
			Component c = (Component)o;
			string shown = null;
			if (c is BlockGroup)
				shown = string.Format(CultureInfo.InvariantCulture, "{0} at ({1:F2}, {2:F2})", c.name, c.transform.position.x, c.transform.position.y);
			else if (c is TextMesh)
				shown = c.name + ": " + ((TextMesh)c).text;
			else if (c is Transform && c.tag == "Untagged" && c.name.EndsWith("(Clone)"))
				shown = "opened " + c.name;
			string before;
			if (shown != null && !(s_shown.TryGetValue(c, out before) && before == shown))
				Console.WriteLine("= " + (s_shown[c] = shown));
		}
	}
}

// Stand-in for the PreviewLabs PlayerPrefs plug-in (a faster PlayerPrefs for Unity), a working replacement: the values
// are kept in memory, loaded from a file on first use and written back by Flush. The file lies outside the checkout:
// $PLAYERPREFS_FILE, else FillBlocks/PlayerPrefs.txt in the user's local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(file) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FillBlocks", "PlayerPrefs.txt") : file;
			}
		}

		// One line a value: key, type and value, split by tabs.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] fields = line.Split(new char[] { '\t' }, 3);
							s_values[fields[0]] = Convert.ChangeType(fields[2], Type.GetType("System." + fields[1]), CultureInfo.InvariantCulture);
						}
				}
				return s_values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool GetBool(string key, bool defaultValue) { return Get(key, defaultValue); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetBool(string key, bool value) { Values[key] = value; }

		public static void DeleteAll() { Values.Clear(); }

		public static void Flush()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values)
				lines.Add(pair.Key + "\t" + pair.Value.GetType().Name + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
			File.WriteAllLines(FilePath, lines);
		}
	}
}

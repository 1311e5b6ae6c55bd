// Stands in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Prefs reloads the dictionary whenever Application.persistentDataPath points at another file;
	/// JSON numbers in the file are read back as ints and other values as strings.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				string file = FilePath;
				if (prefs != null && loadedFrom == file) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
				{
					foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
						prefs[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
				}
				return prefs;
			}
		}

		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }

		// A missing key, or one holding the other kind, gives "" or 0.
		public static string GetString(string key)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is string ? (string)v : "";
		}
		public static int GetInt(string key)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is int ? (int)v : 0;
		}
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}
}

// Stands in for PlayerPrefsX, the community array-prefs script, written over PlayerPrefs.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
	public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) == 1; }

	/// <summary>
	/// Arrays are saved as '0'/'1' text or as JSON, unlike PlayerPrefsX's own packed encoding, so
	/// the stored strings differ.
	/// </summary>
	public static void SetBoolArray(string key, bool[] values)
	{
		char[] bits = new char[values.Length];
		for (int i = 0; i < values.Length; i++) bits[i] = values[i] ? '1' : '0';
		PlayerPrefs.SetString(key, new string(bits));
	}

	public static bool[] GetBoolArray(string key)
	{
		string bits = PlayerPrefs.GetString(key);
		bool[] values = new bool[bits.Length];
		for (int i = 0; i < bits.Length; i++) values[i] = bits[i] == '1';
		return values;
	}

	public static bool SetStringArray(string key, string[] values)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(values));
		return true;
	}

	public static string[] GetStringArray(string key)
	{
		string json = PlayerPrefs.GetString(key);
		return json.Length == 0 ? new string[0] : JsonSerializer.Deserialize<string[]>(json);
	}
}

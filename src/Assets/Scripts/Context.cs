/*
 * Shared constants for scenes, camera, asset bundles, scoring, SDK calls and popups, plus small
 * static helpers: board location and index conversion, absolute value, comma formatting and a
 * random permutation. Waitamoment and LoadPrefabs pass straight through to Tool.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class Context : MonoBehaviour {
	// scene (build index 0 is the Intro)
	public const string SCENE_TITLE = "Title";
	public const string SCENE_MAIN = "Main";
	public const string SCENE_GAME = "Game";

	// 720x1280 at 100 pixels per unit
	public const float ORTHOGRAPHICS_SIZE = 6.4f;

	// asset bundle (url base is set by the title from the connect reply)
	public static string PANDA_RES_URL = string.Empty;
	public const string UNITY_EXTENTION = ".asb";

	public const string ASSET_BUNDLE_SETTING_FILE = "setting";
	public const string ASSET_BUNDLE_CHARACTER = "Character";
	public const string ASSET_BUNDLE_MAP = "Map";
	public const string ASSET_BUNDLE_EVENTMAP = "EventMap";
	public const string ASSET_BUNDLE_GALLERY = "Gallery";
	public const string ASSET_BUNDLE_CASHPRODUCT = "CashProduct";
	public const string ASSET_BUNDLE_PACKAGE = "Package";
	public const string ASSET_BUNDLE_ROULETTE = "Roulette";
	public const string ASSET_BUNDLE_SOUND_EFFECT = "SoundEffect";
	public const string ASSET_BUNDLE_SOUND_GAME = "SoundGame";
	public const string ASSET_BUNDLE_SOUND_MOVINGPLANE = "SoundMovingPlane";
	public const string ASSET_BUNDLE_SOUND_RESULT = "SoundResult";
	public const string ASSET_BUNDLE_SOUND_TITLE = "SoundTitle";
	public const string ASSET_BUNDLE_GAME_MAP_DATA = "MapData";
	public const string ASSET_BUNDLE_GAME_UI = "GameUI";
	public const string ASSET_BUNDLE_GAME_BLOCK = "Block";
	public const string ASSET_BUNDLE_GAME_SQUARE = "Square";
	public const string ASSET_BUNDLE_GAME_EFFECT = "Effect";

	// score point
	public const int POINT_TYPE_3BY3 = 250;
	public const int POINT_TYPE_4LINE = 300;
	public const int POINT_TYPE_SPECIAL = 500;
	public const int POINT_TYPE_REMAINTURN = 1000;

	public const string STR_null = "null";

	// le sdk
	public const string LE_LOGIN = "Login";
	public const string LE_CHANGE_ACCOUNT = "ChangeAccount";

	// popup notify
	public const int NONE_POPUP = 0;
	/// <summary>
	/// These values coincide with Constants' POPUP_CLOSE (0), POPUP_ERROR (2),
	/// POPUP_CALL_LACK_EMERALD (9) and POPUP_CALL_MAINTAIN_E (14).
	/// </summary>
	public const int NONE_POPUP_NETWORK_ERROR = 2;
	public const int CONFIRM_NOTENOUGH_EMERALD = 9;
	public const int MESSAGE_TOAST_HEART_UPDATE = 14;

	public IEnumerator Waitamoment(float sec) {
		return Tool.Waitamoment(sec);
	}

	public static GameObject LoadPrefabs(string name) {
		return Tool.LoadPrefabs(name);
	}

	// loc = row * 10 + col (1-based)
	public static int TransferLocToIdx(int loc, int width) {
		// With width 7, loc 23 (row 2, column 3) gives (2-1)*7 + (3-1) = 9; the column is one
		// decimal digit, so only columns 1 to 9 fit.
		return (loc / 10 - 1) * width + (loc % 10 - 1);
	}

	public static int TransferIdxToLoc(int idx, int width) {
		// Reverses the above: idx 9 with width 7 gives (9/7+1)*10 + (9%7+1) = 20 + 3 = 23.
		return (idx / width + 1) * 10 + (idx % width + 1);
	}

	public static int Abs(int n) {
		return n < 0 ? -n : n;
	}

	public static string AddComma(int n) {
		// With invariant culture, 1234567 becomes "1,234,567", 0 becomes "0" and -1500 becomes
		// "-1,500".
		return n.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// random order of 0 .. n-1
	public static int[] ShuffleArray(int n) {
		int[] arr = new int[n];
		for (int i = 0; i < n; i++) {
			arr[i] = i;
		}
		// Fisher–Yates from the end: each position i swaps with a random r in 0..i, as
		// Random.Range's int maximum is exclusive; n of 0 or 1 returns the array unchanged.
		for (int i = n - 1; i > 0; i--) {
			int r = Random.Range(0, i + 1);
			int tmp = arr[i];
			arr[i] = arr[r];
			arr[r] = tmp;
		}
		return arr;
	}
}

/*
 * Static wrappers persist per-device flags and records in Unity PlayerPrefs, partly through
 * PlayerPrefsX helpers: terms acceptance, per-type tutorial completion, the last version, an
 * eight-flag settings array, one solo-play result record and daily event state. Keys are built by
 * appending a type, index or event key to the prefix constants. Event keys are also collected in a
 * stored list so InitEventReckey can clear them together. Fixed daily rewards use per-key DATE,
 * FIRST and REWARD entries that FirstAttend, GetFixedTodayEventReward and SetFixedTodayEventReward
 * update in turn.
 */
using UnityEngine;
using System.Collections;

public class LocalDataManager : Context {

	public const string LD_TERMS = "LD_TERMS";

	public const string LD_TUTORIAL = "LD_GAME_TUTORIAL_";

	public const string LD_UI_TUTORIAL = "LD_UI_TUTORIAL_";

	public const string LD_VERSION = "LD_VERSION";

	public const string LD_RESULT = "LD_RESULT";

	public const string LD_SETTING = "LD_SETTING";

	public const string LD_EVENT = "LD_EVENT_";

	// constructor;
	public LocalDataManager(){
	}
	
	public static void DeleteAll() {
		// Clears every PlayerPrefs key the app has stored, not only the ones built from the
		// prefixes here.
		PlayerPrefs.DeleteAll ();
	}

	public static void DeleteKey(string key) {
		PlayerPrefs.DeleteKey (key);
	}

	public static void SetGameTutorial(int gameType) {
		// The key is the prefix plus the number, e.g. gameType 3 gives "LD_GAME_TUTORIAL_3".
		PlayerPrefsX.SetBool (LD_TUTORIAL + gameType, true);
	}

	public static bool GetGameTutorial(int gameType) {
		return PlayerPrefsX.GetBool (LD_TUTORIAL + gameType);
	}

	public static void SetUITutorial(int type) {
		print ("[localdatamanager] " + LD_UI_TUTORIAL + type);
		PlayerPrefsX.SetBool (LD_UI_TUTORIAL + type, true);
	}

	public static bool GetUITutorial(int type) {
		print ("[localdatamanager] " + LD_UI_TUTORIAL + type);
		return PlayerPrefsX.GetBool (LD_UI_TUTORIAL + type);
	}

	public static void SetTerms(bool flag) {
		PlayerPrefsX.SetBool (LD_TERMS, flag);
	}

	public static bool GetTerms() {
		return PlayerPrefsX.GetBool (LD_TERMS);
	}

	public static void DeleteTerms() {
		DeleteKey(LocalDataManager.LD_TERMS);
	}

	//Setting;
	public static bool[] GetSettingData() {
		bool[] setting = PlayerPrefsX.GetBoolArray(LD_SETTING);
		// A missing or shorter stored array falls back to eight true flags; any array of eight or
		// more is returned unchanged.
		if(setting.Length<8) {
			return new bool[]{true,true,true,true,true,true,true,true};
		}
		return setting;
	}

	public static void SetSettingData(bool[] setting) {
		PlayerPrefsX.SetBoolArray(LD_SETTING, setting);
	}

	//SoloPlay Result;
	public static string [] GetResultDate() {
		string [] _playerPrefsStrList = PlayerPrefsX.GetStringArray(LD_RESULT);
		Debug.Log("GetResultDate : "+_playerPrefsStrList.Length);
		for (int i = 0; i < _playerPrefsStrList.Length; i++) {
			Debug.Log(i+" : "+_playerPrefsStrList[i]);
		}
		return _playerPrefsStrList;
	}

	public static void RemoveResultData() {
		Debug.Log ("RemoveResultData");
		PlayerPrefs.DeleteKey(LD_RESULT);
	}

	public static void SetResultData(int type, bool booster, bool relay, int coin, int exp, int score, string character, string finalData, string highData, int grade, bool isWin, bool isRenewal, bool isDummy) {
		UserPreference currentUser = Singleton<UserPreference>.Instance;
		// Guests never get a result saved, so earlier stored data stays as it was.
		if (currentUser.IsGuest ()) {
			return;
		}

		ArrayList arrList = new ArrayList();
		arrList.Add(type.ToString());
		arrList.Add(booster.ToString());
		arrList.Add(relay.ToString());
		arrList.Add(coin.ToString());
		arrList.Add(exp.ToString());
		arrList.Add(score.ToString());
		arrList.Add(character);
		arrList.Add(finalData);
		arrList.Add(highData);
		arrList.Add(isWin.ToString());
		arrList.Add(isRenewal.ToString());

		// These seven trailing entries are filled with STR_null, giving 18 entries in all: 11
		// values, then the placeholders.
		arrList.Add(STR_null);
		arrList.Add(STR_null);
		arrList.Add(STR_null);
		arrList.Add(STR_null);
		arrList.Add(STR_null);
		
		//Renewal;
		arrList.Add(STR_null);
		arrList.Add(STR_null);
		
		for (int i = 0; i < arrList.Count; i++) {
			Debug.Log(i+" : "+arrList[i]);
		}

		string [] dataList = new string[arrList.Count];
		for(int i = 0; i < arrList.Count; i ++) {
			dataList[i] = arrList.ToArray()[i].ToString();
		}
		bool isSave = PlayerPrefsX.SetStringArray(LD_RESULT, dataList);
		// Reads back the raw string stored under the same key, for logging only.
		string str = PlayerPrefs.GetString(LD_RESULT);
		Debug.Log (" saved data : "+str);
	}

	// --------------------------------------------------- [종료] LD_RESULT -------------------------------------------------//;

	private static string CheckNullString(string str) {
		if (string.IsNullOrEmpty (str)) {
			return STR_null;
		} else {
			return str;
		}
	}

	// 이벤트 획득 유무 저장;

	public static void InitEventToday(int length) {
		for (int i = 0; i < length; i++) {
			// Resets the flags for indices 0 to length-1, e.g. length 3 clears LD_EVENT_0,
			// LD_EVENT_1 and LD_EVENT_2.
			PlayerPrefsX.SetBool (LD_EVENT+ i, false);
		}
	}
	public static void SetEventToday(string key) {
		PlayerPrefsX.SetBool (LD_EVENT + key, true);
	}

	public static bool GetEventToday(int idx) {
		// The flag is looked up by the event key that UserPreference returns for the index, not by
		// the index itself.
		Debug.Log("GetEventToday : "+PlayerPrefsX.GetBool (LD_EVENT + Singleton<UserPreference>.Instance.GetEventReckey (idx)));
		return PlayerPrefsX.GetBool (LD_EVENT + Singleton<UserPreference>.Instance.GetEventReckey (idx));
	}

	public static void SetEventRecKey(string[] keys) {
		string[] preList = PlayerPrefsX.GetStringArray("LD_EVENT_RECKEY");
		int count = 0;
		ArrayList list = new ArrayList ();

		for (int i = 0; i < preList.Length; i++) {
			list.Add(preList[i]);
		}

		for (int i = 0; i < keys.Length; i++) {
			int num=0;
			// num counts the stored keys that differ, so it reaches preList.Length only when the
			// key is not stored yet. For example, with stored [a,b] and keys [b,c], b is skipped
			// and c is added, giving [a,b,c]. Duplicates within keys are not checked against each
			// other.
			for(int j=0; j<preList.Length; j++) {
				if(keys[i] != preList[j]) {
					num++;
				}
			}

			if(num == preList.Length) {
				list.Add(keys[i]);
			}
		}

		string[] rst = new string[list.Count];
		for(int i=0; i<list.Count; i++) {
			rst[i] = list.ToArray()[i].ToString();
		}

		PlayerPrefsX.SetStringArray ("LD_EVENT_RECKEY", rst);
	}

	public static void InitEventReckey() {
		string[] keyList = PlayerPrefsX.GetStringArray("LD_EVENT_RECKEY");
		// The key list is read before it is deleted, so each LD_EVENT_<key> flag can be removed
		// first.
		for (int i = 0; i < keyList.Length; i++) {
			Debug.Log("RecKey Lsit : LD_EVENT_"+keyList[i]);
			LocalDataManager.DeleteKey(LD_EVENT + keyList[i]);
		}
		LocalDataManager.DeleteKey("LD_EVENT_RECKEY");
	}

	public static void SetFixedTodayEventReward(string KEY) {	
		// Clears FIRST and marks REWARD, so GetFixedTodayEventReward returns false for the rest of
		// that date.
		PlayerPrefsX.SetBool (LD_EVENT + KEY + "FIRST", false);
		PlayerPrefsX.SetBool (LD_EVENT + KEY + "REWARD", true);
	}

	public static bool GetFixedTodayEventReward(string date, string KEY) {
		// On the stored date, returns true only after FirstAttend while no reward is taken yet. A
		// new date is stored and REWARD is reset, but FIRST is left as it was and that call
		// returns false.
		if (date.Equals (PlayerPrefs.GetString (LD_EVENT + KEY + "DATE"))) {
			return PlayerPrefsX.GetBool (LD_EVENT + KEY + "REWARD") == false && PlayerPrefsX.GetBool (LD_EVENT + KEY + "FIRST");
		} else {
			PlayerPrefs.SetString(LD_EVENT + KEY + "DATE", date);
			PlayerPrefsX.SetBool(LD_EVENT + KEY + "REWARD", false);
			return false;
		}
	}

	public static void FirstAttend(string KEY) {
		PlayerPrefsX.SetBool (LD_EVENT + KEY + "FIRST", true);
	}

	public static void SetLastVersion(string version) {
		PlayerPrefs.SetString(LD_VERSION, version);
	}

	public static string GetLastVersion() {
		return PlayerPrefs.GetString(LD_VERSION);
	}

	public static void DeleteVersion() {
		PlayerPrefs.DeleteKey(LocalDataManager.LD_VERSION);
	}
} 

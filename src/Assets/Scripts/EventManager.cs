using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

// Festival attendance gifts (solar and lunar calendar), the challenge event map and the plus-one purchase event.
public class EventManager : Singleton<EventManager> {
	private const string SOLAR = "SOLAR";
	private const string LUNAR = "LUNAR";
	// event map of this build: yy + map no (stages STAGE_Event_01_0n, stage files stage_16011..16015)
	private const int EVENT_MAP_NUMBER = 1601;

	private Hashtable solarEvents;	// solar "MMdd" -> festival
	private Hashtable lunarEvents;	// lunar "MMdd" -> festival
	private string today = string.Empty;
	private string solarName;
	private string lunarName;
	private bool isOpenEventMap;
	private bool isOpenPlusEvent;

	public void SetWholeEvent() {
		solarEvents = new Hashtable();
		solarEvents["0101"] = "NewYear";
		solarEvents["0501"] = "Labor";
		solarEvents["1001"] = "National";
		solarEvents["1225"] = "Christmas";

		lunarEvents = new Hashtable();
		lunarEvents["0101"] = "Spring";
		lunarEvents["0505"] = "TheDragonBoat";
		lunarEvents["0707"] = "DoubleSeven";
		lunarEvents["0815"] = "MidAutumn";

		solarName = null;
		lunarName = null;
		isOpenEventMap = false;
		isOpenPlusEvent = false;
	}

	// date: the login time (yyyyMMddHHmmss); isDateEvent: today's attendance was counted
	public void SetTodayEvent(string date, bool isDateEvent) {
		today = date.Substring(0, 8);
		DateTime day = DateTime.ParseExact(today, "yyyyMMdd", CultureInfo.InvariantCulture);

		solarName = (string)solarEvents[day.ToString("MMdd")];
		if (day.Month == 4 && day.Day == GetQingmingDay(day.Year)) {
			solarName = "Qingming";
		}
		lunarName = (string)lunarEvents[GetLunarDate(day)];

		CheckAttend(SOLAR, solarName, isDateEvent);
		CheckAttend(LUNAR, lunarName, isDateEvent);
	}

	private void CheckAttend(string key, string name, bool isDateEvent) {
		if (name == null) {
			return;
		}
		LocalDataManager.GetFixedTodayEventReward(today, key);	// a new day clears the reward flag
		if (isDateEvent) {
			LocalDataManager.FirstAttend(key);
		}
	}

	// Qingming solar term, April 4 or 5 (2000-2099)
	private int GetQingmingDay(int year) {
		int y = year % 100;
		return (int)(y * 0.2422 + 4.81) - y / 4;
	}

	// lunar "MMdd"; empty in a leap month
	private string GetLunarDate(DateTime day) {
		ChineseLunisolarCalendar cal = new ChineseLunisolarCalendar();
		int month = cal.GetMonth(day);
		int leap = cal.GetLeapMonth(cal.GetYear(day));
		if (leap > 0 && month >= leap) {
			if (month == leap) {
				return string.Empty;
			}
			month--;
		}
		return month.ToString("00") + cal.GetDayOfMonth(day).ToString("00");
	}

	public bool HasSolarAttendReward() {
		return solarName != null && LocalDataManager.GetFixedTodayEventReward(today, SOLAR);
	}

	public string GetSolarEventName() {
		return solarName;
	}

	public string GetSolarAttendRewardCode() {
		return "EVENT_" + solarName.ToUpper();
	}

	public bool HasLunarAttendReward() {
		return lunarName != null && LocalDataManager.GetFixedTodayEventReward(today, LUNAR);
	}

	public string GetLunarEventName() {
		return lunarName;
	}

	public string GetLunarAttendRewardCode() {
		return "EVENT_" + lunarName.ToUpper();
	}

	// the event map runs while the server lists its stages
	public bool HasEventMap() {
		Hashtable stages = Singleton<UserPreference>.Instance.GetStageTable();
		return stages != null && stages.ContainsKey("STAGE_Event_" + (EVENT_MAP_NUMBER % 100).ToString("00") + "_01");
	}

	public bool IsOpenEventMap() {
		return isOpenEventMap;
	}

	public void OpenEventMap() {
		isOpenEventMap = true;
	}

	public int GetEventMapNumber() {
		return EVENT_MAP_NUMBER;
	}

	// one more item per emerald purchase on festival days
	public bool HasPlusEvent() {
		return solarName != null || lunarName != null;
	}

	public bool IsOpenPlusEvent() {
		return isOpenPlusEvent;
	}

	public void OpenPlusEvent() {
		isOpenPlusEvent = true;
	}
}

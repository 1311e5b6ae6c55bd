/*
 * Runs game code against fixed inputs, one check per test. The board test converts squares between
 * two-digit locations and 0-based indexes. The PersonalData tests build one reply of twelve
 * wrapped results, parse it, then read back what UserPreference and the character hold. Those
 * singletons outlive a test, as does the stored festival record, so two tests clear what they read
 * first. The pool test activates and frees clones, and the festival tests give EventManager a date
 * and read its festival names and gift flags.
 */
using System.Collections;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Context's board coordinates, PersonalData filling the data classes, XObjectPool, EventManager's festivals.
	[Collection("Player")]
	public class GameDataTests
	{
		[Fact]
		public void LocationsAndIndexesConvertBothWays()
		{
			// board 8 wide: loc = row*10 + col, 1-based
			Assert.Equal(0, Context.TransferLocToIdx(11, 8));
			// Location 23 is row 2, column 3, so its index is (2-1)*8 + (3-1) = 10.
			Assert.Equal(10, Context.TransferLocToIdx(23, 8));
			// 98 is the last square of nine rows of eight: 8*8 + 7 = 71.
			Assert.Equal(71, Context.TransferLocToIdx(98, 8));
			// squares 7 wide
			Assert.Equal(55, Context.TransferLocToIdx(87, 7));
			Assert.Equal(87, Context.TransferIdxToLoc(55, 7));
			// Every index of a nine-by-eight board comes back unchanged through its location.
			for (int i = 0; i < 72; i++)
				Assert.Equal(i, Context.TransferLocToIdx(Context.TransferIdxToLoc(i, 8), 8));
		}

		static string Result(string json) { return "{\"results\":{\"result\":" + json + "}}"; }

		const string Emeralds = "{\"name\":\"60\",\"prodCode\":\"emerald_60\",\"chargeAmount\":6,\"amount\":60}";
		const string Package = "{\"name\":\"pack\",\"prodCode\":\"package_special\",\"chargeAmount\":30,\"amount\":300}";

		// PersonalData.SetPersonalData of this inventory and cash product list and plain other results; Lebao (1 star) is the only character.
		static CharacterData<Template> LoadPersonalData(string inventory, string cashProducts)
		{
			UserPreference user = UserPreference.Instance;
			CharacterData<Template> lebao = new CharacterData<Template>();
			lebao.SetBasicInfo("Lebao", 1, "panda", "LEBAO_DEFAULT", 0, 5, new JsonObject(), "0");
			Hashtable chars = new Hashtable();
			chars["LEBAO_DEFAULT"] = lebao;
			user.SetCharacterTable(chars);
			Hashtable ability = new Hashtable();
			// With this table and two copies the score ability comes out 7.5, its second entry;
			// with no copies it stays at the 5 given to SetBasicInfo.
			ability[0] = new float[] { 5f, 7.5f, 10f };
			user.SetCharacterAbility(ability);

			string[] results = {
				inventory,
				cashProducts,
				"[]",
				"[{\"customType\":\"BASIC\",\"code\":\"HEART\",\"amount\":3,\"recKey\":7,\"dateEnd\":\"20240101121000\"}]",
				"{\"lastStage\":\"STAGE_01_02\",\"chrScore\":\"DEFAULT\"}",
				"[{\"idx\":1,\"code\":\"STAGE_01_01\",\"name\":\"1\",\"customType\":\"COIN_100\"}]",
				"[{\"code\":\"STAGE_01_01\",\"state\":1,\"rewardState\":0,\"score\":900,\"grade\":2}]",
				"[{\"state\":0}]",
				"[{\"type\":0,\"url\":\"http://127.0.0.1/e.png\",\"notiContents\":\"n\",\"recKey\":\"41\"}]",
				"[{\"rewardCode\":\"emerald_60\",\"code\":\"HEART\",\"amount\":5}]",
				"[{\"code\":\"MAP_CLEAR_1\"}]",
				"[]" };
			// The results go in this fixed order, with the inventory first and the cash product
			// list second, each wrapped by Result.
			string json = "{\"dateTime\":\"20240101120000\",\"results\":[" + string.Join(",", System.Array.ConvertAll(results, Result)) + "]}";
			PersonalData.Instance.SetPersonalData(JsonParser.Parse(json));
			return lebao;
		}

		[Fact]
		public void PersonalDataFillsTheDataClasses()
		{
			UserPreference user = UserPreference.Instance;
			CharacterData<Template> lebao = LoadPersonalData("[{\"customType\":\"BUILDING\",\"code\":\"LEBAO_DEFAULT\",\"amount\":2}]",
				"[" + Emeralds + "," + Package + "]");

			Assert.Equal(2, lebao.GetAmount());
			Assert.Equal(7.5f, lebao.GetScoreAbility());
			Assert.Equal(5, lebao.GetOrigScoreAbility());
			CashProductData<Template> emerald = (CashProductData<Template>)user.GetCashProductTbl()["1"];
			Assert.Equal("emerald_60", emerald.GetProdCode());
			Assert.Equal(6, emerald.GetPrice());
			Assert.Equal(60, emerald.GetAmount());
			Assert.Equal("package_special", user.GetPackageProduct().GetProdCode());
			// The reply's dateTime is 12:00:00 and the heart's dateEnd is 12:10:00 on the same
			// day, so 600 s remain.
			Assert.Equal(600f, user.GetHeartRemainTime());
			EventData<Template> ev = user.GetEventTable()[0];
			Assert.Equal("http://127.0.0.1/e.png", ev.GetUrl());
			Assert.Equal("41", ev.GetRecKey());
			CashProdRewardData<Template> bonus = (CashProdRewardData<Template>)user.GetCashProductRewardTbl()[0];
			Assert.Equal("emerald_60", bonus.GetRewardCode());
			Assert.Equal("HEART", bonus.GetBonusCode());
			Assert.Equal(5, bonus.GetAmount());
		}

		// A character in the inventory with amount 0 is not owned: its own score ability, not among the user's characters.
		[Fact]
		public void PersonalDataTakesACharacterOfAmountZero()
		{
			CharacterData<Template> lebao = LoadPersonalData("[{\"customType\":\"BUILDING\",\"code\":\"LEBAO_DEFAULT\",\"amount\":0}]", "[" + Emeralds + "," + Package + "]");
			Assert.Equal(0, lebao.GetAmount());
			Assert.Equal(5f, lebao.GetScoreAbility());
			Assert.Empty(UserPreference.Instance.GetPosCharacter());
		}

		// Only emerald products, no package: there is no package product and the rest still loads.
		[Fact]
		public void PersonalDataTakesCashProductsWithoutAPackage()
		{
			// UserPreference is kept between tests, so the event table is cleared first and the
			// event read below must come from this load.
			UserPreference.Instance.SetEventTable(null);
			LoadPersonalData("[]", "[" + Emeralds + "]");
			Assert.Null(UserPreference.Instance.GetPackageProduct());
			Assert.Equal("41", UserPreference.Instance.GetEventTable()[0].GetRecKey());
		}

		[Fact]
		public void ObjectPoolReusesFreeClonesAndGrows()
		{
			// Two clones are made up front, so the third ActivateObj must grow the pool.
			XObjectPool pool = new XObjectPool(new GameObject("Cover"), 2, "Cover");
			GameObject a = pool.ActivateObj();
			GameObject b = pool.ActivateObj();
			GameObject c = pool.ActivateObj();
			Assert.True(a != b && b != c && a != c);
			Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);

			pool.Deactivate(b);
			Assert.False(b.activeSelf);
			Assert.Same(b, pool.ActivateObj());

			pool.DeactivateAll();
			Assert.False(a.activeSelf || b.activeSelf || c.activeSelf);
			Assert.Same(a, pool.ActivateObj());
		}

		/// <summary>
		/// xUnit makes a new instance of the test class for each test, so each test gets its own
		/// EventManager object.
		/// </summary>
		readonly EventManager events = new GameObject("EventManager").AddComponent<EventManager>();

		EventManager Today(string date, bool attend)
		{
			// SetWholeEvent comes before SetTodayEvent each time, and the date gets a time of
			// 09:30:00 in the same yyyyMMddHHmmss form as the reply's dateTime.
			events.SetWholeEvent();
			events.SetTodayEvent(date + "093000", attend);
			return events;
		}

		[Fact]
		public void FestivalDaysFollowTheSolarAndLunarCalendars()
		{
			Assert.Equal("Spring", Today("20240210", false).GetLunarEventName());
			// 2023 and 2025 have a leap month before the festival
			Assert.Equal("TheDragonBoat", Today("20230622", false).GetLunarEventName());
			Assert.Equal("DoubleSeven", Today("20250829", false).GetLunarEventName());
			// Qingming falls on 5 April in 2023 but on 4 April in 2025.
			Assert.Equal("Qingming", Today("20230405", false).GetSolarEventName());
			Assert.Equal("Qingming", Today("20250404", false).GetSolarEventName());
			EventManager christmas = Today("20241225", false);
			Assert.Equal("Christmas", christmas.GetSolarEventName());
			Assert.Null(christmas.GetLunarEventName());
			Assert.True(christmas.HasPlusEvent());
			EventManager plain = Today("20240312", true);
			Assert.Null(plain.GetSolarEventName());
			Assert.False(plain.HasSolarAttendReward() || plain.HasLunarAttendReward() || plain.HasPlusEvent());
		}

		[Fact]
		public void FestivalGiftIsGivenOncePerFestivalDay()
		{
			// The stored record of the solar gift is removed first, so a gift taken in an earlier
			// run cannot turn the flags false.
			LocalDataManager.DeleteKey(LocalDataManager.LD_EVENT + "SOLARFIRST");
			Assert.False(Today("20261001", false).HasSolarAttendReward());	// attendance not counted yet
			EventManager mgr = Today("20261001", true);
			Assert.True(mgr.HasSolarAttendReward());
			Assert.Equal("EVENT_NATIONAL", mgr.GetSolarAttendRewardCode());

			LocalDataManager.SetFixedTodayEventReward("SOLAR");	// SpecialEventPopup, once the gift is sent
			// The manager reads the stored record, so the same manager now reports no gift.
			Assert.False(mgr.HasSolarAttendReward());
			Assert.False(Today("20261001", true).HasSolarAttendReward());
			// A later year's 1 October gives the gift again, because the record is kept per
			// festival day.
			Assert.True(Today("20271001", true).HasSolarAttendReward());
		}
	}
}

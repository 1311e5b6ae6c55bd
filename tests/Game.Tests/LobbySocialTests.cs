// The lobby's friends, mail, ranking, settings, coupon, notices and events, attendance, event map,
// roulette, share, UI tutorials, exit and pushes, web log and resume, each through MainScene against the server stand-in.
extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Server = server::GameServer.Server;
using User = server::GameServer.User;

namespace Game.Tests
{
	/// <summary>
	/// The tests share the static Player state (Sync, Errors, the live scene). Being in one xUnit
	/// collection keeps them from running in parallel.
	/// </summary>
	[Collection("Player")]
	public class LobbySocialTests
	{
		// the object of that name under the root
		static GameObject Child(Component root, string name)
		{
			Transform found = TestGame.Find(root.transform, name);
			// Returns null when nothing is found, so waits can poll for a row. Label and Press on
			// a missing name throw instead.
			return found == null ? null : found.gameObject;
		}

		static string Label(Component root, string name) { return Child(root, name).GetComponent<Text>().text; }
		/// <summary>
		/// The click runs under Player.Sync, like the test's other direct calls into scene objects.
		/// </summary>
		static void Press(Component root, string name) { lock (Player.Sync) Child(root, name).GetComponent<Button>().onClick.Invoke(); }

		// the lobby's friend popup, then its add-friend popup
		static FriendAddPopup OpenFriendAdd()
		{
			lock (Player.Sync)
			{
				TestGame.Lobby().OpenFriendPopup();
				TestGame.Live<FriendPopup>().OpenFriendAddPopup();
				return TestGame.Live<FriendAddPopup>();
			}
		}

		// the other user reaches the lobby first, then "me" on a new device
		static User[] MeAnd(out Server server, string other)
		{
			TestGame.StartToMain(out server, other);
			TestGame.Boot("me", TestGame.NewDevice());
			Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
			// "me" comes first and the other user second. Each priId is the user name prefixed
			// with "ALI_".
			return new[] { server.UsersByPriId["ALI_me"], server.UsersByPriId["ALI_" + other] };
		}

		// closes the popups the lobby opens at the start: the notice, the attendance and the event notices
		static void CloseStartPopups(MainScene main)
		{
			Assert.True(TestGame.Run(() =>
			{
				if (TestGame.Live<EventPopup>() != null) TestGame.Live<EventPopup>().CloseBtnEventPopup();
				else if (TestGame.Live<AttendancePopup>() != null) TestGame.Live<AttendancePopup>().CloseAttendancePopup();
				else if (TestGame.Live<SpecialEventPopup>() != null) TestGame.Live<SpecialEventPopup>().CloseSpecialEvent();
				// This holds only after more than 3 s of unscaled time with no popup open. A start
				// popup that opens after an earlier one closed is still caught and closed.
				return Time.unscaledTime > 3 && !main.popupMgr.IsPopupOpen();
			}, 300));
		}

		// The friend list from the server, a heart sent with the 12 h wait, and a friend deleted.
		[Fact]
		public void FriendPopupListsSendsAHeartAndDeletes()
		{
			Server server;
			User[] users = MeAnd(out server, "pal");
			try
			{
				User me = users[0], pal = users[1];
				// Both friend lists are set under the server's lock before the popup asks for
				// them.
				lock (server) { me.Friends.Add(pal.UserKey); pal.Friends.Add(me.UserKey); }
				lock (Player.Sync) TestGame.Lobby().OpenFriendPopup();
				Assert.True(TestGame.Run(() => TestGame.Live<FriendPopup>() != null && Child(TestGame.Live<FriendPopup>(), "Friend_0") != null, 300));
				lock (Player.Sync)
				{
					GameObject row = Child(TestGame.Live<FriendPopup>(), "Friend_0");
					Assert.Equal(pal.UserId, Label(row.transform, "Name"));
					Press(row.transform, "BtnSend");
				}
				Assert.True(TestGame.Run(() => Child(TestGame.Live<FriendPopup>(), "RemainTime").activeSelf, 300));
				lock (Player.Sync)
				{
					GameObject row = Child(TestGame.Live<FriendPopup>(), "Friend_0");
					Assert.False(Child(row.transform, "BtnSend").activeSelf);
					// Starts at 12:00:00, and the few seconds elapsed since the send make it show
					// 11:59:xx.
					Assert.StartsWith("11:59", Label(row.transform, "RemainTime"));
					Assert.Equal(me.UserKey, Assert.Single(pal.Mails.Where(m => m.Code == "FRIEND_GIFT_1")).FromUserKey);
					Press(row.transform, "BtnDelete");
				}
				// Deleting removes the friendship on both sides.
				Assert.True(TestGame.Run(() => TestGame.Live<FriendPopup>().NoFriend.activeSelf, 300));
				Assert.Empty(me.Friends);
				Assert.Empty(pal.Friends);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Own ID and searched ID are the priId's user part; a search sends a request, the other user is recommended,
		// and scanning the other user's QR code makes the two friends.
		[Fact]
		public void FriendAddPopupSearchesRecommendsAndScansAnotherUsersCode()
		{
			Server server;
			TestGame.StartToMain(out server, "pal");
			try
			{
				// Pal's QR texture is taken before "me" boots, while pal's lobby is still the live
				// one.
				Texture2D palCode = (Texture2D)OpenFriendAdd().qrCodeImage.texture;
				TestGame.Boot("me", TestGame.NewDevice());
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				User me = server.UsersByPriId["ALI_me"], pal = server.UsersByPriId["ALI_pal"];
				FriendAddPopup add = OpenFriendAdd();
				lock (Player.Sync)
				{
					add.OpenTabSearch();
					// The ID shown is the user part of the priId "ALI_me".
					Assert.Equal("me", add.myID.text);
					add.searchID.text = "pal";
					add.OnBtnSearchID();
				}
				Assert.True(TestGame.Run(() => add.searchMent.text != "", 300));
				Assert.False(add.searchFailure.activeSelf);
				Assert.Equal("确定向" + pal.UserId + "发送好友请求吗？", add.searchMent.text);
				lock (Player.Sync) add.OnBtnSearchRequest();
				Assert.True(TestGame.Run(() => pal.Mails.Any(m => m.Code == "FRIEND_REQUEST" && m.FromUserKey == me.UserKey), 300));
				lock (Player.Sync) add.OpenTabRecommend();
				Assert.True(TestGame.Run(() => Label(add.recommendList[0].transform, "Name") == pal.UserId, 300));
				lock (Player.Sync)
				{
					add.OnBtnScanQR();
					TestGame.Lobby().device.GetComponent<Device>().QRDController.Scan(palCode);
				}
				Assert.True(TestGame.Run(() => TestGame.Live<BtnMessagePopup>() != null, 300));
				// The message names the user key, not the user id.
				Assert.Equal("已与" + pal.UserKey + "成为好友", TestGame.Live<BtnMessagePopup>().ment.text);
				Assert.Contains(pal.UserKey, me.Friends);
				Assert.Contains(me.UserKey, pal.Friends);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The mail list from the server; an attachment received into the goods, a friend request accepted, and a mail that expires
		// while the list is open refetched once, not every frame.
		[Fact]
		public void MailPopupReceivesAnAttachmentAcceptsAFriendAndDropsExpiredMail()
		{
			Server server;
			User[] users = MeAnd(out server, "asker");
			try
			{
				User me = users[0], asker = users[1];
				int coins = me.Count("COIN");
				lock (server)
				{
					// m1 carries 100 COIN, m2 is asker's request, and m3 ends 10 s after the
					// server's present time.
					me.Mails.Add(new server::GameServer.Mail { RecKey = "m1", Code = "GIFT", Subject = "礼物", AttachCode = "COIN", Amount = 100, Type = 2, DateEnd = server.Now.AddDays(1) });
					me.Mails.Add(new server::GameServer.Mail { RecKey = "m2", Code = "FRIEND_REQUEST", Subject = "好友申请", AttachCode = "", FromUserKey = asker.UserKey, Type = 1, DateEnd = server.Now.AddDays(1) });
					me.Mails.Add(new server::GameServer.Mail { RecKey = "m3", Code = "GIFT", Subject = "礼物", AttachCode = "EMERALD", Amount = 5, Type = 2, DateEnd = server.Now.AddSeconds(10) });
				}
				lock (Player.Sync) TestGame.Lobby().OpenMailPopup();
				// A Msg_2 row means all three mails are listed.
				Assert.True(TestGame.Run(() => TestGame.Live<MailPopup>() != null && Child(TestGame.Live<MailPopup>(), "Msg_2") != null, 300));
				MailPopup mail = TestGame.Live<MailPopup>();
				lock (Player.Sync)
				{
					Assert.Equal(asker.UserId + "好友申请", Label(Child(mail, "Msg_1").transform, "TitleReceive"));
					Press(Child(mail, "Msg_0").transform, "BtnReceive");
				}
				// Msg_2 disappearing means the gift was taken out of the list.
				Assert.True(TestGame.Run(() => Child(mail, "Msg_2") == null, 300));
				Assert.Equal(coins + 100, me.Count("COIN"));
				Assert.Equal(me.Count("COIN"), UserPreference.Instance.GetCoin());
				// After the gift is received, the rows shift down, so Msg_0 is now the friend
				// request.
				Press(Child(mail, "Msg_0").transform, "BtnAccept");
				// Msg_1 disappearing leaves only m3 listed.
				Assert.True(TestGame.Run(() => Child(mail, "Msg_1") == null, 300));
				Assert.Contains(asker.UserKey, me.Friends);
				// Moving the server clock 60 s ahead puts it 50 s past m3's end, so m3 expires
				// while the list is open.
				lock (server) server.ClockOffset = TimeSpan.FromMinutes(1);
				Assert.True(TestGame.Run(() => Child(mail, "Msg_0") == null, 400));
				Assert.Empty(me.Mails);
				Assert.True(mail.NoMail.activeSelf);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// My rank and score and the top list, from the server's best scores.
		[Fact]
		public void RankingPopupShowsMyRankAndTheTopList()
		{
			Server server;
			User[] users = MeAnd(out server, "champ");
			try
			{
				User me = users[0], champ = users[1];
				// With 9000 against 1200, "me" ranks second, so Ranker_1 is the row marked as
				// mine.
				lock (server) { champ.RankScore = 9000; me.RankScore = 1200; }
				lock (Player.Sync) TestGame.Lobby().OpenRankingPopup();
				Assert.True(TestGame.Run(() => TestGame.Live<RankingPopup>() != null && Child(TestGame.Live<RankingPopup>(), "Ranker_1") != null, 300));
				RankingPopup rank = TestGame.Live<RankingPopup>();
				Assert.Equal("2", rank.myRank.text);
				Assert.Equal("1200", rank.myScore.text);
				Assert.Equal(me.UserId, rank.myName.text);
				GameObject first = Child(rank, "Ranker_0"), second = Child(rank, "Ranker_1");
				Assert.Equal(champ.UserId, Label(first.transform, "Name"));
				Assert.Equal("9000", Label(first.transform, "Score"));
				Assert.False(Child(first.transform, "MyRank").activeSelf);
				Assert.True(Child(second.transform, "MyRank").activeSelf);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// BGM, effects and push switched off are kept in LD_SETTING and muted in SoundManager, also on the next start;
		// Terms opens the terms text (the coupon: CouponIsRedeemedOnceIntoTheMail).
		[Fact]
		public void SettingsAreStoredAndAppliedAndOpenTheTerms()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "listener");
			try
			{
				lock (Player.Sync)
				{
					main.OpenSettingPopup();
					SettingPopup settings = TestGame.Live<SettingPopup>();
					settings.OnBtnBGM();
					settings.OnBtnEffect();
					settings.OnBtnPush();
					Assert.Equal((true, true), (TestGame.Music().mute, TestGame.Effects().mute));
					Assert.Same(settings.BtnOnoff[1], settings.Push.GetComponent<Image>().sprite);
					settings.CloseSettingPopup();
					// Only the first three stored values are checked: BGM, effects and push, all
					// switched off.
					Assert.Equal(new[] { false, false, false }, LocalDataManager.GetSettingData().Take(3));
					main.OpenSettingPopup();
					TestGame.Live<SettingPopup>().OnBtnTerms();
					Assert.Equal(UserPreference.Instance.GetProvision(), TestGame.Live<TermsPopup>().Terms.text);
				}
				// Passing the current data path as the device makes the restart read the settings
				// stored above, unlike NewDevice.
				TestGame.Boot("listener", Application.persistentDataPath);
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				Assert.Equal((true, true), (TestGame.Music().mute, TestGame.Effects().mute));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The server's coupon code gives SUCCESS once, with its reward in the mail, then ALREADY_GIVEN; an unknown code gives NO_EVENT.
		[Fact]
		public void CouponIsRedeemedOnceIntoTheMail()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "redeemer");
			try
			{
				User me = server.UsersByPriId["ALI_redeemer"];
				CouponPopup coupon;
				lock (Player.Sync)
				{
					main.OpenSettingPopup();
					TestGame.Live<SettingPopup>().OnBtnCoupon();
					coupon = TestGame.Live<CouponPopup>();
				}
				// The order matters: the second PANDA2016 must come after the first redemption to
				// get the already-used answer.
				foreach (string[] c in new[] { new[] { "PANDA2016", "兑换成功\n您的礼物请在邮箱内查看领取" }, new[] { "PANDA2016", "兑换码已被使用\n请重新输入" }, new[] { "PANDA2017", "兑换码无效\n请重新输入" } })
				{
					lock (Player.Sync)
					{
						// The message is cleared before each try, so the wait below sees this
						// code's answer and not the previous one.
						coupon.ment.text = "";
						coupon.coupon.text = c[0];
						coupon.OnBtnOK();
					}
					Assert.True(TestGame.Run(() => coupon.ment.text != "", 300));
					Assert.Equal(c[1], coupon.ment.text);
				}
				// The three coupon mails are sorted, since their order is not asserted.
				Assert.Equal(new[] { "EMERALD", "HEART", "ROLLKEY" }, me.Mails.Where(m => m.Code == "CLOSEBETA_COUPON").Select(m => m.AttachCode).OrderBy(x => x));
				Assert.True(UserPreference.Instance.IsNewMail());
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The notice opens at the start with its banner fetched from the server; "not today" keeps it closed that day.
		[Fact]
		public void NoticeShowsTheServersBannerUntilNotToday()
		{
			Server server;
			TestGame.StartToMain(out server, "reader");
			try
			{
				Assert.True(TestGame.Run(() => TestGame.Live<EventPopup>() != null && TestGame.Live<EventPopup>().EventImg.sprite != null, 300));
				lock (Player.Sync)
				{
					Assert.Equal(600, TestGame.Live<EventPopup>().EventImg.sprite.rect.width);
					TestGame.Live<EventPopup>().OnBtnNoShow();
					Assert.True(LocalDataManager.GetEventToday(0));
				}
				Assert.True(TestGame.Run(() => TestGame.Live<EventPopup>() == null, 10));
				TestGame.Boot("reader", Application.persistentDataPath);
				// Waiting past 8 s of unscaled time gives a notice that would open the chance to
				// appear before the null check.
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null && Time.unscaledTime > 8));
				Assert.Null(TestGame.Live<EventPopup>());
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The first login of a day gets that day's gift from the server; the popup shows the 28 gifts and stamps today's cell.
		[Fact]
		public void AttendanceStampsTodayAfterTheServersDailyGift()
		{
			Server server = TestGame.StartServer();
			try
			{
				string device = TestGame.NewDevice();
				for (int day = 10; day <= 11; day++)
				{
					// Moves the server's clock to noon on day 10, then day 11. Each boot on the
					// same device is then the first login of a new day.
					server.ClockOffset = new DateTime(2026, 3, day, 12, 0, 0) - DateTime.Now;
					TestGame.Boot("visitor", device);
					Assert.True(TestGame.Run(() => TestGame.Live<EventPopup>() != null));
					lock (Player.Sync) TestGame.Live<EventPopup>().CloseBtnEventPopup();
					Assert.True(TestGame.Run(() => TestGame.Live<AttendancePopup>() != null, 100));
					AttendancePopup popup = TestGame.Live<AttendancePopup>();
					// The stamp effect is switched off first, so the wait sees the popup turn it
					// on rather than a state left from before.
					lock (Player.Sync) popup.attendance[day - 10].Effect.SetActive(false);
					Assert.True(TestGame.Run(() => popup.attendance[day - 10].Effect.activeSelf, 60));
				}
				User me = server.UsersByPriId["ALI_visitor"];
				Assert.Equal(2, me.AttendCnt);
				Assert.Equal(new[] { "COIN_100", "HEART_5" }, UserPreference.Instance.GetAttendanceEvent().Take(2));
				// Only day 10's COIN_100 adds coins. Day 11's gift is HEART_5, giving 2000 + 100.
				Assert.Equal(2000 + 100, me.Count("COIN"));
				Assert.Equal(me.Count("HEART"), UserPreference.Instance.GetHeart());
				AttendancePopup shown = TestGame.Live<AttendancePopup>();
				Assert.Equal(28, shown.attendance.Length);
				// Index 27 is the last of the 28 cells.
				Assert.Equal("EMERALD", shown.attendance[27].icon.sprite.name);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// A festival's first login asks for the solar gift once (into the mail), then the event-map and plus-one notices follow.
		[Fact]
		public void FestivalGiftThenEventMapAndPlusOneNotices()
		{
			Server server = TestGame.StartServer();
			try
			{
				// December 25 on the server's clock is the festival day this test relies on.
				server.ClockOffset = new DateTime(2026, 12, 25, 12, 0, 0) - DateTime.Now;
				string device = TestGame.NewDevice();
				TestGame.Boot("reveller", device);
				Assert.True(TestGame.Run(() => TestGame.Live<EventPopup>() != null));
				lock (Player.Sync) TestGame.Live<EventPopup>().CloseBtnEventPopup();
				Assert.True(TestGame.Run(() => TestGame.Live<AttendancePopup>() != null, 100));
				lock (Player.Sync) TestGame.Live<AttendancePopup>().CloseAttendancePopup();
				SpecialEventPopup popup = TestGame.Live<SpecialEventPopup>();
				Assert.Same(popup.titleSprite[8], popup.titleImg.sprite);
				User me = server.UsersByPriId["ALI_reveller"];
				Assert.True(TestGame.Run(() => me.Mails.Any(m => m.Code == "EVENT_CHRISTMAS") && !EventManager.Instance.HasSolarAttendReward(), 100));
				foreach (int title in new[] { 9, 10 })
				{
					SpecialEventPopup closed = popup;
					lock (Player.Sync) closed.CloseSpecialEvent();
					// The lambda reassigns popup on every frame, so the instance just closed is
					// kept in closed. The wait ends only when a different popup instance is live.
					Assert.True(TestGame.Run(() => (popup = TestGame.Live<SpecialEventPopup>()) != closed, 10));
					Assert.Same(popup.titleSprite[title], popup.titleImg.sprite);
				}
				lock (Player.Sync) popup.CloseSpecialEvent();
				Assert.True(TestGame.Run(() => TestGame.Live<SpecialEventPopup>() == null, 10));
				// Booting the same device again on the same day must not ask for the solar gift a
				// second time.
				TestGame.Boot("reveller", device);
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
				Assert.False(EventManager.Instance.HasSolarAttendReward());
				Assert.Single(me.Mails.Where(m => m.Code == "EVENT_CHRISTMAS"));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The event map's five stages; the first one's challenge starts the event stage on the server and loads the Game scene.
		[Fact]
		public void EventMapStartsTheFirstEventStage()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "challenger");
			try
			{
				User me = server.UsersByPriId["ALI_challenger"];
				int hearts = me.Count("HEART");
				lock (Player.Sync) main.OpenEventMapPopup();
				EventMapPopup map = TestGame.Live<EventMapPopup>();
				// The map holds exactly five stages.
				Assert.Equal(5, map.StageParent.transform.childCount);
				lock (Player.Sync) Child(map.StageParent.transform, "Stage_0").GetComponentInChildren<StageEvent>().OnBtnStage();
				Assert.True(TestGame.Run(() => TestGame.Live<SelectEventMapPopup>() != null, 100));
				lock (Player.Sync) TestGame.Live<SelectEventMapPopup>().OnClickChallenge();
				Assert.True(TestGame.Run(() => Player.RequestedScene == Context.SCENE_GAME, 300));
				GameSetting setting = GameSetting.Instance;
				Assert.Equal("STAGE_Event_01_01", setting.GetCurStageCode());
				Assert.Equal("STAGE_Event_01_02", setting.GetNextStageCode());
				Assert.Equal(16011, setting.GetStageNo());
				Assert.True(setting.isMapEvent);
				// The challenge costs one heart on the server.
				Assert.Equal(hearts - 1, me.Count("HEART"));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Back from a better grade on the event map's last stage, whose next stage is on no map: the map plays the grade's change effect.
		[Fact]
		public void EventMapShowsABetterGradeOnItsLastStage()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "finisher");
			try
			{
				CloseStartPopups(main);
				lock (Player.Sync)
				{
					((StageData<Template>)UserPreference.Instance.GetStageTable()["STAGE_Event_01_05"]).SetMyStageInfo(1, 0, 5000, 3);
					// The empty next-stage code is what puts this last stage's next stage on no
					// map.
					GameSetting.Instance.SetStageCode("STAGE_Event_01_05", string.Empty, string.Empty, 0, 0);
					GameSetting.Instance.SetClear(true);
					main.OpenEventMapPopup();
				}
				Assert.True(TestGame.Run(() => Player.Live<ChangeEffect>().Any(), 5));
				// Run returns false here only if no error appeared within those 5 frames.
				Assert.False(TestGame.Run(() => Player.Errors.Any(), 5));
			}
			finally { server.Stop(); }
		}

		// A spin costs a roll key and the server grants the slot the wheel stops on; ten spins cost ten keys and show eleven cards;
		// without keys the spin fails with one error, and the server keeps the goods as they were.
		[Fact]
		public void RouletteSpendsRollKeysForTheServersRewards()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "gambler");
			try
			{
				User me = server.UsersByPriId["ALI_gambler"];
				// 11 keys cover one spin and then ten.
				lock (server) me.Goods["ROLLKEY"] = 11;
				lock (Player.Sync) main.OpenRoulettePopup();
				RoulettePopup wheel = TestGame.Live<RoulettePopup>();
				var before = new Dictionary<string, int>(me.Goods);
				lock (Player.Sync) wheel.OnBtnRoulette();
				Assert.True(TestGame.Run(() => TestGame.Live<RouletteRewardPopup>() != null, 300));
				var slot = wheel.GetReward(wheel.GetWinIndex()[0]);
				string item = slot.GetString("item");
				// A rolled ROLLKEY reward nets against the one key the spin costs. For example, 11
				// keys with a reward of 3 keys gives 11 + 3 - 1 = 13.
				Assert.Equal(before[item] + slot.GetInt("amount") - (item == "ROLLKEY" ? 1 : 0), me.Count(item));
				Assert.Equal(10 + (item == "ROLLKEY" ? slot.GetInt("amount") : 0), me.Count("ROLLKEY"));
				Assert.Equal(slot.GetString("name"), TestGame.Live<RouletteRewardPopup>().rewardName.text);
				Assert.True(TestGame.Live<RouletteRewardPopup>().BtnContinue.activeSelf);
				// Resets the keys to exactly 10, so the ten-spin starts from the same count
				// whatever the single spin won.
				lock (server) me.Goods["ROLLKEY"] = 10;
				lock (Player.Sync)
				{
					TestGame.Live<RouletteRewardPopup>().CloseRouletteRewardPopup();
					wheel.OnBtnRoulette10();
				}
				Assert.True(TestGame.Run(() => TestGame.Live<RouletteReward10Popup>() != null, 300));
				RouletteReward10Popup ten = TestGame.Live<RouletteReward10Popup>();
				Assert.Equal(wheel.GetWinIndex().Select(w => wheel.GetReward(w).GetInt("amount").ToString()), ten.rewardItems.Select(r => r.itemCnt.text));
				// Ten spins from 10 keys leave only the keys the spins won. If no slot is a
				// ROLLKEY, this is 0.
				Assert.Equal(wheel.GetWinIndex().Select(wheel.GetReward).Where(r => r.GetString("item") == "ROLLKEY").Sum(r => r.GetInt("amount")), me.Count("ROLLKEY"));
				// With no keys, the ten-spin is refused and the goods must stay as they were.
				lock (server) me.Goods["ROLLKEY"] = 0;
				before = new Dictionary<string, int>(me.Goods);
				lock (Player.Sync)
				{
					ten.CloseRouletteReward10Popup();
					wheel.OnBtnRoulette10();
				}
				Assert.True(TestGame.Run(() => TestGame.Live<ErrorPopup>() != null, 300));
				Assert.Equal(before, me.Goods);
				// the refused spin's wait has ended: its 30 s time limit opens no second error
				Assert.False(TestGame.Run(() => Player.Live<ErrorPopup>().Count() > 1, 1200));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Promotion, invite and provoke go to the share sheet with the setting file's SHARESDK texts; provoke pays 20 coins.
		[Fact]
		public void SharesPromotionInviteAndAPaidProvoke()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "sharer");
			// Console output is restored both before reading and in finally, so a failing
			// assertion does not leave it redirected.
			System.IO.TextWriter console = Console.Out;
			var shared = new System.IO.StringWriter();
			try
			{
				User me = server.UsersByPriId["ALI_sharer"];
				int coins = me.Count("COIN");
				Console.SetOut(shared);
				lock (Player.Sync)
				{
					main.OpenPromotion();
					OpenFriendAdd().OnBtnSendID();
					main.popupMgr.OpenResultClearPopup(1, new[] { 1000, 2000, 3000, 3000 }, 2500, main);
				}
				// Runs 60 frames whatever happens and ignores the result, letting the three share
				// requests and the result popup settle.
				TestGame.Run(() => false, 60);
				lock (Player.Sync) TestGame.Live<ResultClearPopup>().Provoke();
				// The provoke pays 20 coins.
				Assert.True(TestGame.Run(() => me.Count("COIN") == coins + 20, 100));
				Console.SetOut(console);
				// Each share line reads "Share: ..." with " | " separators, and the text is its
				// second field. The order is promotion, invite, then provoke.
				string[] lines = shared.ToString().Split('\n').Where(l => l.StartsWith("Share: ")).ToArray();
				// The score uses "#,0", so 12345 shows as "12,345".
				Assert.Equal(new[] { "一起来玩熊猫消消乐！", "加我为好友：" + me.UserId, me.UserId + " 得了 " + UserPreference.Instance.GetScore().ToString("#,0") + " 分，你能超过吗？" },
					lines.Select(l => l.Split(" | ")[1]));
				Assert.Empty(Player.Errors);
			}
			finally { Console.SetOut(console); server.Stop(); }
		}

		// Back from the first clears of stages 1 to 3, the UI tutorials 0 to 2 open; the first two mail their reward at
		// their last step (the third one's comes with the character shop's tutorial).
		[Fact]
		public void UITutorialsFollowTheFirstClearsAndPayTheirRewards()
		{
			Server server;
			TestGame.StartToMain(out server, "pupil");
			try
			{
				User me = server.UsersByPriId["ALI_pupil"];
				for (int type = 0; type < 3; type++)
				{
					lock (Player.Sync)
					{
						// For type 0 the current stage is STAGE_01_01 and the next is STAGE_01_02.
						GameSetting.Instance.SetStageCode("STAGE_01_0" + (type + 1), "STAGE_01_0" + (type + 2), string.Empty, 0, 0);
						GameSetting.Instance.SetStageNo(type + 1);
						GameSetting.Instance.SetStageType(2);
						GameSetting.Instance.SetClear(true);
						// Reloading the main scene stands for coming back from the cleared stage.
						Application.LoadLevel(Context.SCENE_MAIN);
					}
					Assert.True(TestGame.Run(() => TestGame.Live<UITutorialPopup>() != null, 300));
					UITutorialPopup tutorial = TestGame.Live<UITutorialPopup>();
					// Tutorial 2 is checked only for its text; its reward comes with the character
					// shop's tutorial.
					if (type == 2)
					{
						Assert.StartsWith("在伙伴商店", tutorial.Ment.text);
						continue;
					}
					// NextTutorial is called once per step, which reaches the last step and its
					// reward.
					for (int step = 0; step < tutorial.Step.Length; step++) lock (Player.Sync) tutorial.NextTutorial();
					Assert.True(TestGame.Run(() => TestGame.Live<TutorialRewardPopup>() != null, 300));
					Assert.True(LocalDataManager.GetUITutorial(type));
					Assert.Single(me.Mails.Where(m => m.Code == "TUTORIALSET_" + (type + 1)));
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Escape shows the exit popup, whose Yes quits; pushes typed on the server reach the lobby after its next request:
		// an Inform runs the ticker, a Close shows AppClosePopup.
		[Fact]
		public void EscapeAndServerPushesShowExitCloseAndTicker()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "pushed");
			try
			{
				CloseStartPopups(main);
				Input.SimulateKey(KeyCode.Escape);
				Assert.True(TestGame.Run(() => TestGame.Live<ExitPopup>() != null, 10));
				lock (Player.Sync) TestGame.Live<ExitPopup>().CloseExitPopup();
				// A push reaches the lobby only after its next request, so a popup that sends one
				// is opened after each push.
				server.Push("今天双倍金币！");
				lock (Player.Sync) main.OpenRankingPopup();
				Assert.True(TestGame.Run(() => main.ticker.notice.text == "今天双倍金币！", 300));
				Assert.True(main.ticker.back.activeSelf);
				server.Push("close");
				lock (Player.Sync) main.OpenMailPopup();
				Assert.True(TestGame.Run(() => TestGame.Live<AppClosePopup>() != null, 300));
				Assert.Equal("系统维护中", TestGame.Live<AppClosePopup>().closeMent.text);
				lock (Player.Sync) TestGame.Live<AppClosePopup>().OnBtnYes();
				Assert.True(Player.HasQuit);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Six popups stacked: each one has its cover (the stack has room for nine), and all close again.
		[Fact]
		public void SixStackedPopupsEachHaveACover()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "stacker");
			try
			{
				CloseStartPopups(main);
				Transform mgr = main.popupMgr.transform;
				lock (Player.Sync)
					for (int i = 0; i < 6; i++) main.popupMgr.OpenMessagePopup("" + i, main);
				Assert.Equal(6, Player.Live<MessagePopup>().Count());
				// Counts the active children named Cover directly under the popup manager; there
				// should be one per popup.
				Assert.Equal(6, Enumerable.Range(0, mgr.childCount).Count(i => mgr.GetChild(i).name == "Cover" && mgr.GetChild(i).gameObject.activeSelf));
				lock (Player.Sync) main.popupMgr.CloseAllPopup();
				Assert.True(TestGame.Run(() => !Player.Live<MessagePopup>().Any(), 5));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The history and network-time logs of opening the ranking reach the server's log endpoint.
		[Fact]
		public void WebLogsReachTheServersLogEndpoint()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "logged");
			try
			{
				lock (Player.Sync) main.OpenRankingPopup();
				string[] logs = null;
				Assert.True(TestGame.Run(() =>
				{
					// Server threads append to WebLogs, so it is read under its lock. Each entry
					// is JSON whose "message" is itself JSON text.
					lock (server.WebLogs) logs = server.WebLogs.Select(l => System.Text.Json.JsonDocument.Parse(l).RootElement.GetProperty("message").GetString()).ToArray();
					return logs.Any(l => l.Contains("\"api\":\"Req_RankingList\""));
				}, 300));
				// This is an exact string match, so the key order and quoting must stay as
				// written.
				Assert.Contains("{\"appId\":\"6000\",\"svcaId\":\"601\",\"userKey\":\"" + server.UsersByPriId["ALI_logged"].UserKey + "\",\"type\":\"HISTORY\",\"route\":\"RankingPopup\"}", logs);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// After the server restarts, the lobby's next request finds its session closed; on resume the game goes back through
		// the title to the lobby on a new session.
		[Fact]
		public void ResumeWithADeadSocketGoesBackThroughTheTitle()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "sleeper");
			// The server restarts on the same ports, so the client's addresses still reach it but
			// its old session is gone.
			server.Stop();
			server = TestGame.StartServer(server.SocketPort, server.HttpPort);
			try
			{
				lock (Player.Sync) main.OpenRankingPopup();
				// Waits up to 5000 ms for the socket to be seen as closed. The ranking request
				// went out over a session that the restarted server never opened.
				Assert.True(System.Threading.SpinWait.SpinUntil(() => !NetManager.Instance.SocketCheck(), 5000));
				// Regaining focus stands for resuming the app.
				lock (Player.Sync) Player.Focus(true);
				Assert.Equal(Context.SCENE_TITLE, Player.RequestedScene);
				// Returning to the lobby must produce a new lobby instance, not the old one.
				Assert.True(TestGame.Run(() => TestGame.Lobby() != null && TestGame.Lobby() != main));
				Assert.True(NetManager.Instance.SocketCheck());
				// The user is created again on the restarted server.
				Assert.Contains("ALI_sleeper", server.UsersByPriId.Keys);
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}
	}
}

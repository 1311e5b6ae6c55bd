// The world map, stage select and start, boosters, next map, map-clear reward, hearts and the shops,
// each through MainScene or the popup it opens, checked against the server stand-in's state.
extern alias server;
using System;
using System.Linq;
using TORLATIA.Net.JsonBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Server = server::GameServer.Server;
using User = server::GameServer.User;
using StageRecord = server::GameServer.StageRecord;
using static Game.Tests.TestGame;

namespace Game.Tests
{
	[Collection("Player")]
	public class LobbyShopTests
	{
		static string Shown(Component c) { return c.GetComponentInChildren<Text>().text; }
		/// <summary>
		/// Stage_ names are zero-based: Stage_0 is stage 1.
		/// </summary>
		static Transform StageAt(int i) { return Player.Live<Stage>().First(s => s.transform.parent.name == "Stage_" + i).transform.parent; }
		static bool Run(Func<bool> until, int frames = 3000) { return TestGame.Run(until, frames); }

		// the popup of that class once it is open and has started
		static T Opened<T>() where T : Component
		{
			Assert.True(Run(() => Live<T>() != null));
			// Two more frames, so the popup has started.
			Run(() => false, 2);
			return Live<T>();
		}

		// Main as that user; with a setup, the server's user is set up and the app started again on the same device.
		// Waits for the start's notice, so that the popups a test opens go above it.
		static MainScene Lobby(out Server server, out User u, string name, Action<Server, User> setup = null)
		{
			MainScene main = TestGame.StartToMain(out server, name);
			u = server.UsersByPriId["ALI_" + name];
			if (setup != null)
			{
				lock (server) setup(server, u);
				TestGame.Boot(name, Application.persistentDataPath);
				// A second boot can take many frames.
				Assert.True(Run(() => TestGame.Lobby() != null, 100000));
				main = TestGame.Lobby();
			}
			Assert.True(Run(() => Live<EventPopup>() != null, 300));
			return main;
		}

		// stages 1..n cleared with three stars, and lastStage
		static void Cleared(User u, int n, string last)
		{
			for (int i = 1; i <= n; i++)
				u.Stages[string.Format("STAGE_{0:00}_{1:00}", (i - 1) / 15 + 1, (i - 1) % 15 + 1)] = new StageRecord { State = 1, Grade = 3, Score = 5000, RewardState = 1 };
			u.LastStage = last;
		}

		// Medals from the stage records, the star count, my character on lastStage and a friend's marker on the friend's stage.
		[Fact]
		public void WorldMapShowsMedalsStarsMeAndAFriend()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "mapper", (s, x) =>
			{
				Cleared(x, 3, "STAGE_01_04");
				x.Stages["STAGE_01_02"].Grade = 2;
				x.Stages["STAGE_01_03"].Grade = 1;
				User f = new User { UserKey = 4242, UserId = "panpan", PriId = "ALI_panpan", ChrScore = "GOMSIK_DEFAULT", LastStage = "STAGE_01_02" };
				s.Users[f.UserKey] = f;
				x.Friends.Add(f.UserKey);
			});
			try
			{
				lock (Player.Sync)
				{
					// Grades 3, 2, 1 give gold, silver, bronze; stage 4, not played, shows the
					// default.
					Assert.Equal(new[] { "Stage_Gold_1", "Stage_Silver", "Stage_Bronze", "Map01_Stage_Default" },
						Enumerable.Range(0, 4).Select(i => StageAt(i).Find("StageImg").GetComponent<Image>().sprite.name));
					Assert.False(StageAt(0).Find("BtnReward").gameObject.activeSelf);
					// Stars: 3 + 2 + 1 = 6.
					Assert.Equal("6", Shown(Find(main.mapListLayOut.transform, "GetCnt")));
					// lastStage STAGE_01_04 is Stage_3.
					Assert.Equal("Stage_3", Assert.Single(Player.Live<StageMyCharacter>()).transform.parent.parent.name);
					StageFriendCharacter friend = Assert.Single(Player.Live<StageFriendCharacter>());
					Assert.Equal("Stage_1", friend.transform.parent.parent.name);
					Assert.Equal(("panpan", "CharacterGallery_GOMSIK_DEFAULT"), (friend.FriendName.text, friend.FriendImage.GetComponent<Image>().sprite.name));
				}
			}
			finally { server.Stop(); }
		}

		// On map 2: the map and my character on lastStage are shown; after the first clear of stage 16, stage 17's popup opens.
		[Fact]
		public void WorldMapTwoShowsMeAndOpensTheNextStageAfterAClear()
		{
			Server server; User u;
			// Stage 16 has an empty record: open, not cleared.
			Lobby(out server, out u, "traveller", (s, x) => { Cleared(x, 15, "STAGE_02_01"); x.Stages["STAGE_02_01"] = new StageRecord(); });
			try
			{
				// STAGE_02_01 is Stage_15.
				lock (Player.Sync) Assert.Equal("Stage_15", Assert.Single(Player.Live<StageMyCharacter>()).transform.parent.parent.name);
				GameScene game = GameTests.StartStage(16);
				ResultClearPopup result = GameTests.PlayUntil<ResultClearPopup>(game);
				GameTests.Press(result.btnNext);
				// Two Next presses lead back to Main, as after stage 1's clear.
				GameTests.Press(result.btnNext);
				Assert.True(Run(() => Live<SelectMapPopup>() != null && Shown(Live<SelectMapPopup>().stageNum) == "17", 3000));
				lock (Player.Sync)
				{
					Assert.Equal("STAGE_02_02", u.LastStage);
					Assert.Contains(Player.Live<Stage>(), s => s.transform.parent.name == "Stage_16");
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The stage's missions from its stage file; Challenge takes a heart on the server and loads the Game scene.
		[Fact]
		public void ChallengeTakesAHeartAndLoadsTheGame()
		{
			Server server; User u;
			Lobby(out server, out u, "starter");
			try
			{
				lock (Player.Sync) StageAt(0).GetComponentInChildren<Stage>().OnBtnStage();
				Opened<SelectMapPopup>();
				lock (Player.Sync)
				{
					SelectMapPopup select = Live<SelectMapPopup>();
					JsonArray missions = MapLoader.Instance.GetStageMission(1);
					Assert.Equal(missions.Size(), select.missions.Count(m => m.gameObject.activeSelf));
					Assert.Equal(((JsonObject)missions.Get(0)).GetInt("goal").ToString(), Shown(select.missions[0].ift));
					select.OnClickChallenge();
				}
				Assert.True(Run(() => Player.LoadedScene == Context.SCENE_GAME));
				lock (Player.Sync)
				{
					Assert.Equal(4, u.Count("HEART"));
					Assert.Equal(4, UserPreference.Instance.GetHeart());
					Assert.Equal("STAGE_01_01", GameSetting.Instance.GetCurStageCode());
				}
			}
			finally { server.Stop(); }
		}

		// No hearts shows the timer, Challenge opens the heart shop, a pack of 10 shows "+5".
		[Fact]
		public void WithoutHeartsChallengeOpensTheHeartShop()
		{
			Server server; User u;
			// The next heart is due ten minutes ahead.
			MainScene main = Lobby(out server, out u, "tired", (s, x) => { x.Goods["HEART"] = 0; x.HeartAt = s.Now.AddMinutes(10); });
			try
			{
				lock (Player.Sync)
				{
					Assert.True(main.heartRemainTime.activeSelf);
					// A little under ten minutes reads 0 9.
					Assert.Equal(new[] { "HeartRemainFont0", "HeartRemainFont9" }, new[] { main.TimeMin1, main.TimeMin2 }.Select(t => t.GetComponent<Image>().sprite.name));
					StageAt(0).GetComponentInChildren<Stage>().OnBtnStage();
				}
				Opened<SelectMapPopup>();
				lock (Player.Sync) Live<SelectMapPopup>().OnClickChallenge();
				Opened<HeartShopPopup>();
				int emeralds = u.Count("EMERALD");
				lock (Player.Sync) Live<HeartShopPopup>().BuyHeart("HEART_10");
				// the reply sets the hearts; the next frame shows them
				Assert.True(Run(() => UserPreference.Instance.GetHeart() == 10 && main.heartAdditionalCnt.text == "+5"));
				lock (Player.Sync)
				{
					// HEART_10 costs 18 emeralds and sets the hearts to 10.
					Assert.Equal((10, emeralds - 18), (u.Count("HEART"), u.Count("EMERALD")));
					Assert.Equal(u.Count("EMERALD"), UserPreference.Instance.GetEmerald());
					Assert.False(main.heartRemainTime.activeSelf);
					// Buying hearts does not start the stage.
					Assert.Null(Live<GameScene>());
				}
			}
			finally { server.Stop(); }
		}

		// On stage 16 a booster with none left opens the buy popup; x5 is paid in emeralds and the booster is ticked.
		[Fact]
		public void BoosterBoughtBeforeTheStageIsTicked()
		{
			Server server; User u;
			Lobby(out server, out u, "booster", (s, x) => Cleared(x, 15, "STAGE_02_01"));
			try
			{
				Assert.True(Run(() => Player.Live<Stage>().Any(s => s.transform.parent.name == "Stage_15"), 5));
				lock (Player.Sync) StageAt(15).GetComponentInChildren<Stage>().OnBtnStage();
				Opened<SelectMapPopup>();
				SelectMapPopup select = Live<SelectMapPopup>();
				lock (Player.Sync) select.OnClickItem("1");
				Opened<StartItemBuyPopup>();
				int emeralds = u.Count("EMERALD");
				lock (Player.Sync) Live<StartItemBuyPopup>().OnBtnItem_5();
				Assert.True(Run(() => select.ItemUse[0]));
				lock (Player.Sync)
				{
					// x5 gives five boosters for 20 emeralds.
					Assert.Equal((5, emeralds - 20), (u.Count("ITEM_ADD_MOVE5"), u.Count("EMERALD")));
					Assert.Equal(u.Count("EMERALD"), UserPreference.Instance.GetEmerald());
					Assert.Equal("5", Shown(select.PlayItem[0]));
					Assert.True(select.ItemCheck[0].activeSelf);
				}
			}
			finally { server.Stop(); }
		}

		// At the end of map 1 the plane sells the next map for coins; lastStage moves on and the plane flies me to map 2.
		[Fact]
		public void NextMapForCoinsFliesThePlaneToMapTwo()
		{
			Server server; User u;
			Lobby(out server, out u, "flyer", (s, x) => { Cleared(x, 15, "STAGE_01_15"); x.Goods["COIN"] = 6000; });
			try
			{
				lock (Player.Sync) Live<Plane>().OnBtnPlane();
				Opened<NextMapPopup>();
				lock (Player.Sync) Live<NextMapPopup>().OnBtnCoin();
				bool flew = false;
				// flew records that the moving plane appeared, so the wait ends only after it has
				// come and gone.
				Assert.True(Run(() => (flew |= Live<MovingPlane>() != null) && Live<MovingPlane>() == null));
				lock (Player.Sync)
				{
					// The next map costs 5000 coins: 6000 leave 1000.
					Assert.Equal(("STAGE_02_01", 1000), (u.LastStage, u.Count("COIN")));
					Assert.Equal(("STAGE_02_01", 1000), (UserPreference.Instance.GetLastStage(), UserPreference.Instance.GetCoin()));
					Assert.Null(Live<Plane>());
					// The blocker is released after the flight.
					Assert.False(TestGame.Lobby().Blocker.activeSelf);
				}
			}
			finally { server.Stop(); }
		}

		// Fifteen golds open the map's reward; claiming it completes the mission, mails the ticket and shows the completion.
		[Fact]
		public void MapClearRewardIsClaimedWithFifteenGolds()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "collector", (s, x) => Cleared(x, 15, "STAGE_01_15"));
			try
			{
				Transform clear = Find(main.mapListLayOut.transform, "Clear");
				lock (Player.Sync) clear.GetComponent<Button>().onClick.Invoke();
				Assert.True(Run(() => Live<ClearMapRewardPopup>() != null && Live<ClearMapRewardPopup>().totalCnt.text != ""));
				lock (Player.Sync)
				{
					ClearMapRewardPopup popup = Live<ClearMapRewardPopup>();
					// 45/45 is three stars on each of the 15 stages.
					Assert.Equal(("15", "45/45", "Icon_Character"), (Shown(popup.goldCnt), popup.totalCnt.text, popup.rewardItem.sprite.name));
					popup.GetReward();
				}
				Opened<ClearMapRewardCompPopup>();
				lock (Player.Sync)
				{
					Assert.Equal(new[] { 1, 1 }, u.Missions["MAP_CLEAR_1"]);
					Assert.Contains(u.Mails, m => m.Code == "MAP_CLEAR_1" && m.AttachCode == "TICKET_GAMBLE_CHARACTER");
					Assert.False(clear.gameObject.activeSelf);
				}
			}
			finally { server.Stop(); }
		}

		// The coin info popup leads to the character shop, which shows the copies the server counts.
		[Fact]
		public void CoinInfoLeadsToTheCharacterShop()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "curious");
			try
			{
				lock (Player.Sync) main.OpenCoinInfoPopup();
				Opened<CoinInfoPopup>();
				lock (Player.Sync) Live<CoinInfoPopup>().GoCharacterShop();
				Opened<CharacterShopPopup>();
				lock (Player.Sync)
				{
					Assert.Null(Live<CoinInfoPopup>());
					Transform lebao = Live<CharacterShopPopup>().gridLayout.transform.GetChild(0);
					Assert.Equal(("Lebao", u.Chars["LEBAO_DEFAULT"].ToString()), (Find(lebao, "CharName").GetComponent<Text>().text, Find(lebao, "CntNum").GetComponent<Text>().text));
				}
			}
			finally { server.Stop(); }
		}

		// The SDK answers unpaid, so the purchase fails and nothing is credited; paid (the test's own switch), the emeralds come.
		[Fact]
		public void EmeraldPurchaseFailsUnpaidAndCreditsWhenPaid()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "buyer");
			try
			{
				int emeralds = u.Count("EMERALD");
				lock (Player.Sync) main.OpenEmeraldShopPopup();
				Opened<EmeraldShopPopup>();
				EmeraldShopPopup shop = Live<EmeraldShopPopup>();
				foreach (bool paid in new[] { false, true })
				{
					// testPaid is static and reset in finally, so later tests are unpaid again.
					APaymentHelperDemo.testPaid = paid;
					lock (Player.Sync) { shop.OnBtnEmerald("1"); shop.OnStepBtnPurchase(); }
					Assert.True(Run(() => !UserPreference.Instance.IsPurchasePhase(), 100000));	// payments don't hold frames for their replies
					lock (Player.Sync)
					{
						Assert.Equal(paid ? "您的购买完成。" : "购买失败。", shop.CompMent.text);
						// Only the paid pass adds 60.
						Assert.Equal(emeralds + (paid ? 60 : 0), u.Count("EMERALD"));
						Assert.Equal(u.Count("EMERALD"), UserPreference.Instance.GetEmerald());
						Assert.False(UserPreference.Instance.IsPurchasePhase());
						// No payment is left on the server either way.
						Assert.Empty(u.Payments);
					}
				}
			}
			finally { APaymentHelperDemo.testPaid = false; server.Stop(); }
		}

		// The unpaid special pack fails; the emerald pack costs 500 and its goods go to the mail.
		[Fact]
		public void PackageShopMailsTheEmeraldPackAndFailsTheUnpaidSpecialPack()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "packer", (s, x) => x.Goods["EMERALD"] = 600);
			try
			{
				lock (Player.Sync) main.OpenPackagePopup();
				Opened<PackagePopup>();
				PackagePopup pack = Live<PackagePopup>();
				lock (Player.Sync) { pack.OnBtnPackageSpecial(); pack.OnStepBtnPurchase(); }
				// Unpaid, nothing is taken from the 600.
				Assert.True(Run(() => pack.CompMent.text == "购买失败。", 100000));
				Assert.Equal(600, u.Count("EMERALD"));
				lock (Player.Sync) { pack.OnBtnPackageItem(1); pack.OnStepBtnPurchase(); }
				// The emerald pack costs 500: 600 leave 100.
				Assert.True(Run(() => UserPreference.Instance.GetEmerald() == 100));
				lock (Player.Sync)
				{
					Assert.Equal(100, u.Count("EMERALD"));
					Assert.Equal(new[] { "ITEM_ADD_MOVE5", "ITEM_GOLDBLOCK", "ITEM_SPECIALBLOCK" }, u.Mails.Where(m => m.Code == "PACK_EMERALD_500").Select(m => m.AttachCode).OrderBy(c => c));
					Assert.True(UserPreference.Instance.IsNewMail() && GameObject.Find("Canvas/Main/Menu/NewMail").activeSelf);
				}
			}
			finally { server.Stop(); }
		}

		// x5 then x1 of +7 moves; x5 past the cap of 99 is refused and nothing is sent.
		[Fact]
		public void ItemShopBuysX5AndX1UpToTheCap()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "hoarder", (s, x) => { x.Goods["ITEM_ADD_MOVE7"] = 90; x.Goods["EMERALD"] = 200; });
			try
			{
				lock (Player.Sync) main.OpenItemShopPopup();
				Opened<ItemShopPopup>();
				ItemShopPopup shop = Live<ItemShopPopup>();
				foreach (int n in new[] { 5, 5, 1 })
				{
					// Each pass starts with no message popup, so the one awaited below is this
					// pass's.
					Assert.True(Run(() => Live<MessagePopup>() == null));
					int before = u.Count("ITEM_ADD_MOVE7");
					lock (Player.Sync)
					{
						shop.OpenItemPurchasePopup(1);
						if (n == 5) shop.OnBtnItem_5(); else shop.OnBtnItem_1();
					}
					Opened<MessagePopup>();
					lock (Player.Sync)
					{
						// 99 is the cap: 90 + 5 = 95, then 95 + 5 = 100 is refused, then 95 + 1 =
						// 96.
						bool capped = before + n > 99;
						Assert.Equal(capped ? "你不能有更多。" : "物品购买完成。", Live<MessagePopup>().ment.text);
						Assert.Equal(capped ? before : before + n, u.Count("ITEM_ADD_MOVE7"));
						Assert.Equal(u.Count("ITEM_ADD_MOVE7").ToString(), Shown(shop.items[0]));
						Assert.Equal(u.Count("EMERALD"), UserPreference.Instance.GetEmerald());
					}
				}
				// x5 costs 32, x1 costs 8 and the refused x5 nothing: 200 - 32 - 8 = 160.
				Assert.Equal((96, 200 - 32 - 8), (u.Count("ITEM_ADD_MOVE7"), u.Count("EMERALD")));
			}
			finally { server.Stop(); }
		}

		// The collection shows the copies; info and equip select the character on the server and reopen the shop with it.
		[Fact]
		public void CharacterInfoEquipsAnOwnedCharacter()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "dresser", (s, x) => x.Chars["GOMSIK_DEFAULT"] = 2);
			try
			{
				lock (Player.Sync) main.OpenCharacterShopPopup(false);
				Opened<CharacterShopPopup>();
				CharacterShopPopup shop = Live<CharacterShopPopup>();
				lock (Player.Sync)
				{
					// One grid cell for each character in the table.
					Assert.Equal(UserPreference.Instance.GetCharacterTbl().Count, shop.gridLayout.transform.childCount);
					shop.OnBtnChar("GOMSIK_DEFAULT");
				}
				Opened<CharacterInfoPopup>();
				lock (Player.Sync)
				{
					Assert.Equal("2", Live<CharacterInfoPopup>().TagCntNum.text);
					Live<CharacterInfoPopup>().OnBtnEquip();
				}
				// The shop is reopened: a new popup, not the old one.
				Assert.True(Run(() => Live<CharacterShopPopup>() != null && Live<CharacterShopPopup>() != shop && Live<CharacterInfoPopup>() == null));
				lock (Player.Sync)
				{
					Assert.Equal("GOMSIK_DEFAULT", u.ChrScore);
					Assert.Equal("GOMSIK_DEFAULT", UserPreference.Instance.GetSelectCharacter());
					Assert.Equal("Gomsik", Live<CharacterShopPopup>().MyCharName.text);
				}
			}
			finally { server.Stop(); }
		}

		/// <summary>
		/// Total copies over all characters, on the server and in the game.
		/// </summary>
		static int Copies(User u) { return u.Chars.Values.Sum(); }
		static int ClientCopies() { return UserPreference.Instance.GetCharacterTbl().Values.Cast<CharacterData<Template>>().Sum(c => c.GetAmount()); }

		// Coin pull and its retry (450), emerald pull and its retry (26), 10+1 and the retry from its reward popup (270):
		// each pays on the server, adds the copies, and the game shows the server's coins, emeralds and copies.
		[Fact]
		public void GachaPullsAndRetriesPayAndAddCopies()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "gambler6", (s, x) => { x.Goods["COIN"] = 5000; x.Goods["EMERALD"] = 1000; });
			try
			{
				lock (Player.Sync) main.OpenCharacterShopPopup(false);
				Opened<CharacterShopPopup>();
				CharacterShopPopup shop = Live<CharacterShopPopup>();
				// Retries cost less than their pulls: 500 and 450, 30 and 26, 300 and 270; the
				// 10+1 gives 11 copies.
				var steps = new (bool shopButton, Action pull, string pay, int price, int copies)[] {
					(true, shop.OnBtnGambleCoin, "COIN", 500, 1), (false, () => Live<CharRwdPopup>().OnBtnRetry(), "COIN", 450, 1),
					(true, shop.OnBtnGambleCubic, "EMERALD", 30, 1), (false, () => Live<CharRwdPopup>().OnBtnRetry(), "EMERALD", 26, 1),
					(true, shop.OnBtnGambleCubic10, "EMERALD", 300, 11), (false, () => Live<CharRwd10Popup>().GambleRetry(), "EMERALD", 270, 11) };
				foreach (var s in steps)
				{
					// Balances before the step, from the server.
					int paid = u.Count(s.pay), copies = Copies(u);
					Component before;
					lock (Player.Sync)
					{
						// The reward popup open before the pull, to tell a new one from it.
						before = Live<CharRwdPopup>() ?? (Component)Live<CharRwd10Popup>();
						// A shop-button pull first closes a reward popup left open.
						if (s.shopButton && before != null) Live<CharRwdPopup>().CloseCharRwdPopup();
						s.pull();
					}
					// a new reward popup shows the pull (a closed one stays until the frame ends); the 10+1 retry from its own popup only closes it
					Assert.True(Run(() => ClientCopies() == copies + s.copies && (s.price == 270 ? Live<CharRwd10Popup>() == null
						: (Live<CharRwdPopup>() ?? (Component)Live<CharRwd10Popup>()) is Component shown && shown != before)));
					lock (Player.Sync)
					{
						// The server took the price and added the copies.
						Assert.Equal((paid - s.price, copies + s.copies), (u.Count(s.pay), Copies(u)));
						Assert.Equal((u.Count("COIN"), u.Count("EMERALD")), (UserPreference.Instance.GetCoin(), UserPreference.Instance.GetEmerald()));
					}
				}
			}
			finally { server.Stop(); }
		}

		// The server refuses a coin pull that it can't be paid for; the pull's wait ends with the one error popup.
		[Fact]
		public void RefusedPullEndsItsWaitWithOneError()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "broke");
			try
			{
				lock (Player.Sync) main.OpenCharacterShopPopup(false);
				Opened<CharacterShopPopup>();
				// Coins taken on the server after the shop opened, so the game still shows enough
				// to pay.
				lock (server) u.Goods["COIN"] = 0;
				lock (Player.Sync) Live<CharacterShopPopup>().OnBtnGambleCoin();
				Assert.True(Run(() => Live<ErrorPopup>() != null));
				// The error also removes the wait icon.
				Assert.Null(Live<WaitIcon>());
				// no wait is left to run into its 30 s time limit
				Assert.False(Run(() => Player.Live<ErrorPopup>().Length > 1, 1200));
			}
			finally { server.Stop(); }
		}

		// A 1-star copy below 16 costs 100 coins.
		[Fact]
		public void BuyingACopyCostsCoinsByStarAndCount()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "collector2");
			try
			{
				int coins = u.Count("COIN");
				lock (Player.Sync) main.OpenCharacterShopPopup(false);
				Opened<CharacterShopPopup>();
				lock (Player.Sync) Live<CharacterShopPopup>().OnBtnCharBuy("LEBAO_DEFAULT");
				Opened<CharRwdPopup>();
				lock (Player.Sync)
				{
					// One copy more, 2 in all, for 100 coins.
					Assert.Equal((2, coins - 100), (u.Chars["LEBAO_DEFAULT"], u.Count("COIN")));
					Assert.Equal((2, coins - 100), (UserPreference.Instance.GetSelectCharacterData().GetAmount(), UserPreference.Instance.GetCoin()));
				}
			}
			finally { server.Stop(); }
		}

		// The shop tutorial (UI tutorial 2) opens the shop in tutorial mode; its pull is free and ends the tutorial.
		[Fact]
		public void ShopTutorialPullIsFree()
		{
			Server server; User u;
			MainScene main = Lobby(out server, out u, "novice");
			try
			{
				int coins = u.Count("COIN"), emeralds = u.Count("EMERALD");
				lock (Player.Sync) main.OpenUITutorialPopup(2);
				Opened<UITutorialPopup>();
				lock (Player.Sync) Live<UITutorialPopup>().OnBtnCharacter();
				Opened<CharacterShopPopup>();
				lock (Player.Sync)
				{
					Assert.True(Live<CharacterShopPopup>().GetIsTutorial());
					Live<CharacterShopPopup>().OnBtnGambleTutorial();
				}
				Opened<CharRwdPopup>();
				lock (Player.Sync)
				{
					// The free pull adds one copy, 2 in all, and takes no coins or emeralds.
					Assert.Equal((2, coins, emeralds), (Copies(u), u.Count("COIN"), u.Count("EMERALD")));
					Assert.Equal(2, ClientCopies());
					// The tutorial is stored as done.
					Assert.True(LocalDataManager.GetUITutorial(2));
				}
			}
			finally { server.Stop(); }
		}
	}
}

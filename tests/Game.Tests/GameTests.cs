// A stage started from the lobby is played, cleared or failed.
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORLATIA.Net.JsonBase;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Server = server::GameServer.Server;
using User = server::GameServer.User;

namespace Game.Tests
{
	[Collection("Player")]
	public class GameTests
	{
		// What the lobby's stage button calls (the buttons of a map out of view are inactive), then the select popup's
		// challenge button; the Game scene once it waits for a move (or shows its tutorial).
		internal static GameScene StartStage(int stage, bool tutorial = false)
		{
			JsonObject idx = new JsonObject();
			idx.Put("idx", stage - 1);
			// Game objects are only touched while holding Player.Sync, as everywhere in these
			// tests; the popup takes a zero-based index, so stage 1 is idx 0.
			lock (Player.Sync) TestGame.Lobby().Notify(Constants.POPUP_CALL_SELECT_MAP, idx, null);
			Assert.True(TestGame.Run(() => Player.Live<SelectMapPopup>().Length > 0, 300));
			lock (Player.Sync) Player.Live<SelectMapPopup>()[0].OnClickChallenge();
			GameScene game = null;
			// A tutorial stage counts as ready once its popup shows, not once control is given.
			Assert.True(TestGame.Run(() => (game = UnityEngine.Object.FindObjectOfType<GameScene>()) != null
				&& (tutorial ? Player.Live<TutorialPopup>().Length > 0 : game.CanControl()), 3000));
			return game;
		}

		// A returning user: the server's record is changed, then the title is played again on the same device.
		internal static void Returning(Server server, string name, Action<User> change)
		{
			// The server keys users by "ALI_" plus the name.
			lock (Player.Sync) change(server.UsersByPriId["ALI_" + name]);
			// Booting again on the same data path, so only the server's record has changed.
			TestGame.Boot(name, Application.persistentDataPath);
			Assert.True(TestGame.Run(() => TestGame.Lobby() != null));
			// Joined into one string so a failure prints every error.
			Assert.Equal("", string.Join("\n", Player.Errors));
		}

		// The drag a player makes for a swap that lines up three (of a preferred colour if there is one); false if none
		// is left or play does not come back (control, a popup, or the scene's end) within 1000 s of game time: a clear's
		// bonus time, with its specials firing round after round, can take minutes.
		internal static bool Move(GameScene game, Func<int, bool> prefer = null, Action watch = null)
		{
			int[] m;
			// FindMove gives two locations, row times ten plus column, or null when no swap lines
			// up three.
			lock (Player.Sync) m = PuzzleRulesTests.FindMove(game.spotMgr.spots, prefer);
			if (m == null) return false;
			// The drag is in pixels, 40 a cell, with y up: from 54 to 64 gives (0, -40), from 63
			// to 53 gives (0, 40).
			Player.Drag(m[0].ToString(), (m[1] % 10 - m[0] % 10) * 40, (m[0] / 10 - m[1] / 10) * 40);
			// 30000 frames are the 1000 s of game time above.
			return TestGame.Run(() =>
			{
				if (watch != null) watch();
				// !game is Unity's destroyed-object test, so the scene having ended also counts as
				// play coming back.
				return !game || game.CanControl() || Player.Live<DefaultPopup>().Length > 0;
			}, 30000);
		}

		internal static void Press(Button b) { lock (Player.Sync) b.onClick.Invoke(); }
		static int Remain(GameScene game, int mission) { return game.missionMgr.missions[mission].GetRemainCount(); }
		static string Shown(ImageFontTool f) { Text t = f.GetComponentInChildren<Text>(); return t == null ? "" : t.text; }
		/// <summary>
		/// The moves counter's second digit, read from its sprite name: 32 moves show numberImgs2.
		/// </summary>
		static string Moves(GameScene game) { return game.scoreMgr.move.secondDigit.sprite.name; }
		static T Popup<T>() where T : DefaultPopup
		{
			T p = null;
			// On failure the message names every open popup, to show what came up instead.
			Assert.True(TestGame.Run(() => (p = Player.Live<T>().FirstOrDefault()) != null, 600),
				"showing " + string.Join(",", Player.Live<DefaultPopup>().Select(d => d.GetType().Name)));
			return p;
		}
		// The select popup's first mission: its picture and goal
		static (string, string) Chosen(SelectMapPopup p) { lock (Player.Sync) return (p.missions[0].type.sprite.name, Shown(p.missions[0].ift)); }
		static string Board(GameScene game) { return string.Join(",", game.spotMgr.spots.Select(s => s.blockType)); }

		[Fact]
		public void PlaySwapsMatchesScoresCountsMovesAndHints()
		{
			Server server;
			TestGame.StartToMain(out server, "player");
			try
			{
				GameScene game = StartTutorialStage(1);
				// a swap that makes no match swaps back and costs no move
				string before;
				lock (Player.Sync) before = Board(game);
				int miss;
				// Neighbours of different colours whose swap matches nothing; i % 8 < 7 keeps i +
				// 1 on the same row of the 8-wide board, and i stays below 71.
				lock (Player.Sync) miss = Enumerable.Range(0, 71).First(i => i % 8 < 7 && game.spotMgr.spots[i].blockType != game.spotMgr.spots[i + 1].blockType
					&& PuzzleRulesTests.Matched(game.spotMgr.spots, i, i + 1) < 0);
				// The drag takes a location, so the index is turned into one.
				Player.Drag(Context.TransferIdxToLoc(miss, 8).ToString(), 40, 0);
				// Control is first seen lost, so the check below runs after the swap back, not
				// before the swap starts.
				Assert.True(TestGame.Run(() => !game.CanControl(), 30) && TestGame.Run(() => game.CanControl(), 300));
				// Board, moves digit and score are all as before the drag.
				lock (Player.Sync) Assert.Equal((before, "numberImgs0", "0"), (Board(game), Moves(game), Shown(game.scoreMgr.ift)));
				// a match breaks, scores, counts the mission's colour and a move; the board is full again
				int goal = Remain(game, 0);
				Assert.True(Move(game, c => c == 0));
				lock (Player.Sync)
				{
					Assert.True(int.Parse(Shown(game.scoreMgr.ift)) >= 130);
					// A three-match of the mission's colour counts at least three.
					Assert.True(Remain(game, 0) <= goal - 3);
					Assert.Equal("numberImgs9", Moves(game));
					// A negative block type is an empty spot.
					Assert.DoesNotContain(game.spotMgr.spots, p => p.blockType < 0);
				}
				// ten seconds without a move: the hint shows
				Assert.True(TestGame.Run(() => Player.Live<Transform>().Any(t => t.name == "hint"), 400));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		static TutorialPopup Showing(string ment)
		{
			TutorialPopup p = null;
			// Matched on the start of the text only.
			Assert.True(TestGame.Run(() => (p = Player.Live<TutorialPopup>().FirstOrDefault(t => t.Ment.text.StartsWith(ment))) != null, 300));
			return p;
		}

		[Fact]
		public void TutorialStepsWithNextAndItsForcedMove()
		{
			Server server;
			TestGame.StartToMain(out server, "learner");
			try
			{
				GameScene game = StartStage(1, true);
				Press(Showing("Swap two neighbouring blocks").Next);
				Showing("Drag this block to the right");
				// Not the forced drag: after 30 frames the same step still shows.
				Player.Drag("11", 0, -40);
				Player.Step(30);
				Showing("Drag this block to the right");
				// The forced move, 54 one cell right.
				Player.Drag("54", 40, 0);
				Press(Showing("Break the blocks the mission shows").Next);
				Press(Showing("Now it is your turn").Next);
				Assert.True(TestGame.Run(() => game.CanControl(), 600));
				// The forced move counted as a move, and no tutorial popup is left.
				lock (Player.Sync) Assert.Equal(("numberImgs9", 0), (Moves(game), Player.Live<TutorialPopup>().Length));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void CharacterSkillsFireAsTheirSkillTypeSays()
		{
			Server server;
			TestGame.StartToMain(out server, "skilled");
			var heard = new List<string>();
			Action<AudioSource, AudioClip> hear = (source, clip) => heard.Add(clip.name);
			AudioSource.OneShotStarted += hear;
			try
			{
				// a map-test board (loaded as the map-test scene does) whose mission cannot be done; in row 9, out of the matches'
				// reach, a bomb, a snare, a ninja, and a square obstacle in a corner
				string map = PuzzleRulesTests.Map(new[] { "81=.", "83=.", "85=.", "87=.",
					"92=.", "94=.", "96=.", "98=.", "91=0", "91:bombTurn=50", "93=1", "93:treeLevel=2", "95=-", "95:monsterType=1",
					"95:monsterHP=12", "95:monsterTurn=5", "97=2", "q11=1" }, turn: 30, top: 1, random: true);
				// character, and the moves before its skill fires (0: at the start)
				foreach (var (code, moves) in new[] { ("LEBAO_KUNGFU", 0), ("LAON_GANGSTER", 0), ("HOUOI_IRON", 10), ("KORONG_SKATER", 12),
					("GOMSIK_HULK", 10), ("MONGNYANG_BOMBMASTER", 8), ("RALPH_STOCKINGS", 10) })
				{
					// Selected before each load, so each pass plays that character.
					lock (Player.Sync) UserPreference.Instance.SetSelectCharacter(code);
					GameScene game = PuzzleRulesTests.Load(map);
					Character ch;
					lock (Player.Sync) ch = UnityEngine.Object.FindObjectOfType<Character>();
					// The component's class name, upper-cased, is the character code.
					Assert.Equal(code, ch.GetType().Name.ToUpperInvariant());
					// at the start: a gold block, or double damage to monsters
					if (code == "LEBAO_KUNGFU") Assert.True(TestGame.Run(() => game.spotMgr.spots.Any(p => p.blockType == 8), 300));
					if (code == "LAON_GANGSTER") Assert.Equal(2, game.spotMgr.monsterAttackDamage);
					// Play starts once the character sits on its base and control is given.
					Assert.True(TestGame.Run(() => ch.transform.parent == game.characterBase.transform && game.CanControl(), 300));
					// each turn: the skill's animation moves the character over the board
					int fired = 0;
					// Stops at the first move in which the skill fired; with 0 moves the loop
					// never runs and fired stays 0.
					for (int m = 1; m <= moves && fired == 0; m++)
						Assert.True(Move(game, null, () => { if (ch.transform.parent == game.spotMgr.effect.transform) fired = m; }));
					// Firing early or late fails alike.
					Assert.True(moves == fired, code + " fired at " + fired);
				}
				// the five skills with a sound play it from their clip
				Assert.Equal(5, heard.Count(n => n == "skillSound0"));
				Assert.Empty(Player.Errors);
			}
			finally
			{
				// The event is static: left subscribed, later tests would add to this list.
				AudioSource.OneShotStarted -= hear;
				server.Stop();
			}
		}

		// A stage from map 2 on (16): in-game items, continue.
		static GameScene StartStage16(Server server, string name, int emeralds, string testMap = "")
		{
			Returning(server, name, u =>
			{
				// lastStage on map 2's first stage opens stage 16.
				u.LastStage = "STAGE_02_01";
				u.Goods["EMERALD"] = emeralds;
				// One each of four items; no bomb remover, which the items test buys.
				foreach (string item in new[] { "ITEM_ADD_MOVE7", "ITEM_REMOVE_BLOCK", "ITEM_SHUFFLE", "ITEM_REMOVE_OBSTACLE" }) u.Goods[item] = 1;
			});
			// Set on every call, so a value a previous test left in the shared setting does not
			// carry over.
			lock (Player.Sync) GameSetting.Instance.currentTestMap = testMap;
			return StartStage(16);
		}

		[Fact]
		public void ItemsAreUsedAndBoughtThroughTheStandIn()
		{
			Server server;
			TestGame.StartToMain(out server, "shopper");
			try
			{
				GameScene game = StartStage16(server, "shopper", 100);
				User u = server.UsersByPriId["ALI_shopper"];
				// +7 moves: 25 become 32
				lock (Player.Sync) game.OpenUseItemPopup(1);
				Press(Popup<UseItemPopup>().btnOk);
				Assert.True(TestGame.Run(() => game.CanControl() && Moves(game) == "numberImgs2", 600));
				// the hammer on a block under the timer-bomb maker: the column falls and the maker drops a bomb
				lock (Player.Sync) game.OpenUseItemPopup(2);
				// The hammer waits for a cell to be picked, not for a confirm.
				Popup<SelectObjectPopup>();
				Player.Click("26");
				Assert.True(TestGame.Run(() => game.CanControl() && game.spotMgr.HasBomb(), 600));
				// the shuffle
				lock (Player.Sync) game.OpenUseItemPopup(3);
				Press(Popup<UseItemPopup>().btnOk);
				// The shuffle's text effect shows first, then control returns.
				Assert.True(TestGame.Run(() => Player.Live<TextEffect>().Length > 0, 300) && TestGame.Run(() => game.CanControl(), 600));
				// the shovel on a square obstacle
				int squares;
				lock (Player.Sync)
				{
					// The same 56 cells are counted before and after, so exactly one square
					// obstacle went.
					squares = Enumerable.Range(0, 56).Count(game.spotMgr.CheckBreakSquare);
					game.OpenUseItemPopup(4);
				}
				Popup<SelectObjectPopup>();
				Press(Player.Live<BurstSquare>().First().btnBurst);
				Assert.True(TestGame.Run(() => game.CanControl(), 600));
				lock (Player.Sync) Assert.Equal(squares - 1, Enumerable.Range(0, 56).Count(game.spotMgr.CheckBreakSquare));
				// none of the bomb remover left: it is bought with emeralds, then used
				lock (Player.Sync) game.OpenUseItemPopup(5);
				// With no bomb remover left the buy popup opens instead of the use popup; buying
				// also uses it.
				lock (Player.Sync) Popup<ItemBuyPopup>().OnBtnItem();
				Assert.True(TestGame.Run(() => game.CanControl() && !game.spotMgr.HasBomb(), 600));
				lock (Player.Sync)
				{
					// Each item used once leaves 0, the bought bomb remover too.
					Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { "ITEM_ADD_MOVE7", "ITEM_REMOVE_BLOCK", "ITEM_SHUFFLE", "ITEM_REMOVE_OBSTACLE", "ITEM_REMOVE_BOMB" }.Select(u.Count));
					// The price comes from the shop table, not a fixed number.
					Assert.Equal(100 - ((ShopItemData<Template>)UserPreference.Instance.GetShopItemTable()["ITEM_REMOVE_BOMB"]).GetInGamePrice(), u.Count("EMERALD"));
					Assert.Equal(u.Count("EMERALD"), UserPreference.Instance.GetEmerald());
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// Moves (lining up a mission's colour where one can) until a popup opens, at most that many.
		internal static T PlayUntil<T>(GameScene game, int max = 60) where T : DefaultPopup
		{
			int[] colours;
			// Mission types are colours plus 2.
			lock (Player.Sync) colours = game.missionMgr.GetMissionType().Select(t => t - 2).ToArray();
			// Stops as soon as any popup opens; every Move must find a swap.
			for (int m = 0; m < max && Player.Live<DefaultPopup>().Length == 0; m++)
				Assert.True(Move(game, colours.Contains));
			// Fails if the popup that opened is not a T.
			return Popup<T>();
		}

		[Fact]
		public void OutOfMovesContinuesThreeTimesThenClearsForEmeralds()
		{
			Server server;
			TestGame.StartToMain(out server, "stubborn");
			try
			{
				// a map-test board of one move whose mission cannot be done, played as stage 16
				File.WriteAllText(Path.Combine(Application.persistentDataPath, "endless.json"), PuzzleRulesTests.Map(new string[0], turn: 1, top: 1, random: true));
				GameScene game = StartStage16(server, "stubborn", 200, "endless.json");
				User u = server.UsersByPriId["ALI_stubborn"];
				for (int i = 1; i <= 3; i++)
				{
					ContinuePopup popup = PlayUntil<ContinuePopup>(game);
					// The popup counts the continues: 1, 2, 3.
					Assert.Equal(i.ToString(), popup.count.text);
					lock (Player.Sync) popup.Continue();
					Assert.True(TestGame.Run(() => game.CanControl() && Moves(game) == "numberImgs7", 600));
					// Each of the first three continues costs 11: 189, 178, 167 left.
					lock (Player.Sync) Assert.Equal(200 - 11 * i, u.Count("EMERALD"));
				}
				ContinuePopup last = PlayUntil<ContinuePopup>(game);
				// The fourth hides the count.
				Assert.False(last.countBase.activeSelf);
				lock (Player.Sync) last.Continue();
				// A map-test board ends in the Test scene.
				Assert.True(TestGame.Run(() => Player.RequestedScene == "Test", 600));
				// The fourth continue costs 55: 200 - 33 - 55 = 112 left.
				lock (Player.Sync) Assert.Equal(200 - 33 - 55, u.Count("EMERALD"));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		/// <summary>
		/// The stage with its tutorial skipped, ready for a move.
		/// </summary>
		static GameScene StartTutorialStage(int stage)
		{
			GameScene game = StartStage(stage, true);
			Press(Popup<TutorialPopup>().Skip);
			Assert.True(TestGame.Run(() => game.CanControl(), 600));
			return game;
		}

		[Fact]
		public void PauseAndForcedPauseStopPlayUntilClosedAndRetryReturnsToTheStage()
		{
			Server server;
			TestGame.StartToMain(out server, "pauser");
			try
			{
				GameScene game = StartTutorialStage(1);
				// back from the background: the forced pause holds the board until closed
				Player.Focus(false);
				Player.Focus(true);
				// Checked with no frame run: the popup is up as soon as focus returns.
				Assert.True(game.forcedPausePopup.activeSelf && !game.CanControl());
				lock (Player.Sync) game.CloseForcedPause();
				Assert.True(game.CanControl());
				// the pause popup: continue, then retry
				lock (Player.Sync) game.OpenPause();
				lock (Player.Sync) Popup<PausePopup>().Close();
				Assert.True(TestGame.Run(() => Player.Live<PausePopup>().Length == 0 && game.CanControl(), 100));
				lock (Player.Sync) game.OpenPause();
				lock (Player.Sync) Popup<PausePopup>().Retry();
				// Retry leads to stage 1's select popup, whose first mission has a goal of 15.
				Assert.Equal(("missionSprite2", "15"), Chosen(Popup<SelectMapPopup>()));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The music that each scene asks for plays on the looping source and the effects on the other; switched off
		// in the settings, both stay silent, in the stage too.
		[Fact]
		public void MusicAndEffectsFollowTheScenesAndTheSettings()
		{
			Server server;
			MainScene main = TestGame.StartToMain(out server, "musician");
			var heard = new List<string>();
			Action<AudioSource, AudioClip> hear = (source, clip) => heard.Add(clip.name);
			AudioSource.OneShotStarted += hear;
			try
			{
				AudioSource music = TestGame.Music();
				Assert.True(TestGame.Run(() => music.isPlaying, 300));
				lock (Player.Sync)
				{
					Assert.Equal(("BG_Title", false), (music.clip.name, music.mute));
					main.OpenSettingPopup();
					// Opening the popup plays its sound.
					Assert.Equal("UI_PopUp01", heard.Last());
					SettingPopup settings = TestGame.Live<SettingPopup>();
					settings.OnBtnBGM();
					// Both switched off.
					settings.OnBtnEffect();
					// Cleared so that only sounds after the settings close are counted.
					heard.Clear();
					settings.CloseSettingPopup();
				}
				GameScene game = StartTutorialStage(1);
				Assert.True(Move(game));
				// The game's music still plays, only muted.
				Assert.Equal(("BG_Game", true, true), (music.clip.name, music.isPlaying, music.mute));
				Assert.Empty(heard);
				Assert.Empty(Player.Errors);
			}
			finally
			{
				AudioSource.OneShotStarted -= hear;
				server.Stop();
			}
		}

		[Fact]
		public void ClearRecordsScoreAndStarsAndNextGoesBackToMain()
		{
			Server server;
			TestGame.StartToMain(out server, "winner");
			try
			{
				GameScene game = StartTutorialStage(1);
				ResultClearPopup result = PlayUntil<ResultClearPopup>(game);
				Press(result.btnNext);
				User u = server.UsersByPriId["ALI_winner"];
				int score, stars;
				lock (Player.Sync)
				{
					score = int.Parse(Shown(result.ift));
					// A star per threshold passed: 3200 gives 2, 4600 gives 3.
					stars = Math.Min(3, new[] { 1500, 3000, 4500 }.Count(g => score > g));
					// State 1 is a clear, and lastStage moves on to stage 2.
					Assert.Equal((1, score, stars, "STAGE_01_02"), (u.Stages["STAGE_01_01"].State, u.Stages["STAGE_01_01"].Score, u.Stages["STAGE_01_01"].Grade, u.LastStage));
					// The reward popup shows only with three stars.
					Assert.Equal(stars == 3, Player.Live<RewardPopup>().Length > 0);
				}
				// The second Next leads back to Main, which opens the UI tutorial.
				Press(result.btnNext);
				Popup<UITutorialPopup>();
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void FailShowsTheFailPopupAndRetryReturnsToTheStage()
		{
			Server server;
			TestGame.StartToMain(out server, "loser");
			try
			{
				// stage 8: five instruments in rows 7 to 9 must break; the player matches at the top until the moves run out
				Returning(server, "loser", u => u.LastStage = "STAGE_01_08");
				GameScene game = StartStage(8);
				ResultFailPopup result = PlayUntil<ResultFailPopup>(game);
				User u = server.UsersByPriId["ALI_loser"];
				lock (Player.Sync)
				{
					// A fail moves nothing: lastStage stays and no record is cleared.
					Assert.Equal(("STAGE_01_08", 0), (u.LastStage, u.Stages.Values.Sum(r => r.State)));
					result.Retry();
				}
				Assert.Equal(("missionSprite31", "2"), Chosen(Popup<SelectMapPopup>()));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void MapTestPlaysTheNamedBoardWithoutTheServer()
		{
			Server server;
			TestGame.StartToMain(out server, "designer");
			try
			{
				// Three cells of colour 5 and one move.
				File.WriteAllText(Path.Combine(Application.persistentDataPath, "corner.json"), PuzzleRulesTests.Map(new[] { "51=5", "52=5", "63=5" }, turn: 1));
				lock (Player.Sync) GameSetting.Instance.currentTestMap = "corner.json";
				GameScene game = StartStage(1);
				// Cell 51 lands at index 32, a cell left out (index 0) is empty, and the stage is
				// named after the file.
				lock (Player.Sync) Assert.Equal(("corner", 5, -1), (game.StageName.GetComponent<Text>().text, game.spotMgr.spots[32].blockType, game.spotMgr.spots[0].blockType));
				// 63 up to 53 lines up 51, 52, 53 with the one move.
				Player.Drag("63", 0, 40);
				Assert.True(TestGame.Run(() => Player.RequestedScene == "Test", 600));
				// Nothing reaches the server's records: no state or score.
				lock (Player.Sync) Assert.Equal(0, server.UsersByPriId["ALI_designer"].Stages.Values.Sum(r => r.State + r.Score));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}
	}
}

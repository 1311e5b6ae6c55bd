// Rules tests: boards of their own, played in the Game scene's map-test mode as GameScene plays a stage.
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Server = server::GameServer.Server;

namespace Game.Tests
{
	[Collection("Player")]
	public class PuzzleRulesTests
	{
		// A board: holes above row top, and no makers, so nothing random falls in; below, a pattern of colours 0-3 with no move
		// (or random blocks under a row of makers). Edits: "53=5" a block of colour 5 (G gold, 9 crayon, - none, . hole),
		// "53:iceLevel=2" a spot field, "q44=6" a square obstacle.
		internal static string Map(string[] edits, string missions = "{\"type\":9,\"goal\":99}", int turn = 20, string grades = "100,500,1000,1200", int top = 2, bool random = false)
		{
			var spot = new SortedDictionary<int, Dictionary<string, string>>();
			var square = new SortedDictionary<int, string>();
			for (int loc = 11; loc <= 98; loc++)
				if (loc % 10 > 0 && loc % 10 < 9)
					spot[loc] = new Dictionary<string, string> { { "bombTurn", "-1" }, { "blockType", loc / 10 < top ? "-1" : ((loc % 10 - 1 + loc / 10 % 2 * 2) % 4).ToString() } };
			foreach (int loc in spot.Keys.Where(l => l / 10 < top).ToList()) spot[loc]["spotType"] = "-1";
			// A random board keeps its pattern only in the blocks' absence: every live spot gets
			// "-99", and only the top live row gets makers.
			foreach (int loc in spot.Keys.Where(l => random && l / 10 >= top).ToList())
			{
				spot[loc]["blockType"] = "-99";
				if (loc / 10 == top) spot[loc]["createLevel"] = "1";
			}
			foreach (string e in edits)
			{
				// The location is the two digits after an optional q.
				int loc = int.Parse(e.Substring(e[0] == 'q' ? 1 : 0, 2));
				string v = e.Substring(e.IndexOf('=') + 1);
				if (e[0] == 'q') square[loc] = v;
				else if (e[2] == ':') spot[loc][e.Substring(3, e.IndexOf('=') - 3)] = v;
				else if (v == ".") { spot[loc]["spotType"] = "-1"; spot[loc]["blockType"] = "-1"; }
				else { spot[loc].Remove("spotType"); spot[loc]["blockType"] = v == "G" ? "8" : v == "-" ? "-1" : v; }
			}
			string[] g = grades.Split(',');
			// grades needs four comma-separated values: the three star thresholds and the maximum.
			return "{\"grade1\":" + g[0] + ",\"grade2\":" + g[1] + ",\"grade3\":" + g[2] + ",\"gradeMax\":" + g[3] + ",\"turn\":" + turn
				+ ",\"blockTypeCnt\":8,\"mission\":[" + missions + "],\"spot\":["
				+ string.Join(",", spot.Select(s => "{\"location\":" + s.Key + string.Concat(s.Value.Select(f => ",\"" + f.Key + "\":" + f.Value)) + "}"))
				+ "],\"square\":[" + string.Join(",", Enumerable.Range(0, 56).Select(i => Context.TransferIdxToLoc(i, 7))
					.Select(l => "{\"location\":" + l + ",\"isLive\":1,\"obstructLevel\":" + (square.ContainsKey(l) ? square[l] : "0") + "}")) + "]}";
		}

		// The Game scene on that board in map-test mode (as the map-test scene starts it), once the player has control.
		internal static GameScene Load(string map)
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "rules.json"), map);
			lock (Player.Sync)
			{
				GameSetting.Instance.currentTestMap = "rules.json";
				Application.LoadLevel(Context.SCENE_GAME);
			}
			GameScene game = null, old = UnityEngine.Object.FindObjectOfType<GameScene>();
			// It waits for a GameScene other than the one already there, so a scene left from an
			// earlier board is not taken as loaded.
			Assert.True(TestGame.Run(() => (game = UnityEngine.Object.FindObjectOfType<GameScene>()) != old && game.CanControl(), 3000));
			return game;
		}

		// The drag from one spot to its neighbour, then the frames until blocks first break (when asked) or until the player
		// has control again (or the stage ends).
		internal static void Swap(GameScene game, int from, int to, bool firstBreak = false)
		{
			int before = Count(game, p => p.blockType >= 0);
			// Each spot is 40 units of drag. Rows count downward while y goes up, so 63 to 53
			// drags (0, 40).
			Player.Drag(from.ToString(), (to % 10 - from % 10) * 40, (from / 10 - to / 10) * 40);
			// On a timeout, the failure message lists the player's errors.
			Assert.True(TestGame.Run(() => firstBreak ? Count(game, p => p.blockType >= 0) < before
				: game.CanControl() || Player.RequestedScene == "Test" || Player.Live<DefaultPopup>().Length > 0, 3000), string.Join("\n", Player.Errors));
		}

		static string Dump(GameScene g)
		{
			// Rows begin with "/"; "." is empty, G is gold, * is another special, and anything
			// else is its colour.
			return string.Concat(g.spotMgr.spots.Select((p, i) => (i % 8 == 0 ? "/" : "") + (p.blockType < 0 ? "." : p.blockType == 8 ? "G" : p.blockStyle > 0 ? "*" : p.blockType.ToString())));
		}
		static Spot At(GameScene game, int loc) { return game.spotMgr.spots[Context.TransferLocToIdx(loc, 8)]; }
		static int Count(GameScene game, Func<Spot, bool> f) { return game.spotMgr.spots.Count(f); }

		[Fact]
		public void MatchShapesMakeTheirSpecials()
		{
			Server server;
			TestGame.StartToMain(out server, "shapes");
			try
			{
				// edits, swap, the special it makes (style, or 8 for a gold block; 0 for none)
				var cases = new (string[] edits, int from, int to, int special)[]
				{
					(new[] { "51=5", "52=5", "63=5" }, 63, 53, 0),
					(new[] { "51=5", "52=5", "54=5", "63=5" }, 63, 53, 4),
					(new[] { "43=5", "53=5", "73=5", "64=5" }, 64, 63, 3),
					(new[] { "52=5", "53=5", "62=5", "64=5" }, 64, 63, 1),
					(new[] { "51=5", "52=5", "43=5", "63=5", "73=5" }, 43, 53, 2),
					(new[] { "51=5", "52=5", "54=5", "55=5", "63=5" }, 63, 53, 8),
					// a gold block takes every 6: a row's end and the next row's start then fall into two lines of three, not a cross
					(new[] { "94=G", "95=6", "58=6", "61=6", "48=5", "56=5", "57=5", "51=5", "71=5", "81=5" }, 94, 95, 0),
				};
				foreach (var c in cases)
				{
					GameScene game = Load(Map(c.edits));
					Swap(game, c.from, c.to);
					lock (Player.Sync)
					{
						Spot[] made = game.spotMgr.spots.Where(s => s.blockType == 8 || (s.blockStyle > 0 && s.blockStyle < 5)).ToArray();
						Assert.True((c.special == 0 ? 0 : 1) == made.Length, Dump(game) + " case " + c.special);
						if (c.special == 8) Assert.Equal(8, made[0].blockType);
						else if (c.special > 0) Assert.Equal((5, c.special), (made[0].blockType, made[0].blockStyle));
						// Every plain 5 on the board must have been used by the match.
						Assert.Equal(0, Count(game, s => s.blockType == 5 && s.blockStyle == 0));
					}
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		static readonly string[] Spare = { "91=7", "92=7", "83=7" };	// a move left after the one played, so no shuffle

		[Fact]
		public void SpecialCombinationsClearTheirArea()
		{
			Server server;
			TestGame.StartToMain(out server, "combos");
			try
			{
				// edits, swap, blocks its effect breaks
				var cases = new (string[] edits, int from, int to, int broken)[]
				{
					(new[] { "94=G", "95=6", "58=6", "61=6" }, 94, 95, 4),								// every 6
					(new[] { "54=5", "54:blockStyle=1", "55=6", "55:blockStyle=1" }, 54, 55, 13),		// a diamond round the target
					(new[] { "64=5", "64:blockStyle=3", "65=6", "65:blockStyle=4" }, 64, 65, 15),		// the target's row and column
					(new[] { "64=G", "65=G" }, 64, 65, 64),												// every column
				};
				foreach (var c in cases)
				{
					GameScene game = Load(Map(c.edits.Concat(Spare).ToArray()));
					Swap(game, c.from, c.to, true);
					// Rows 2-9 hold 64 blocks; the count is taken at the first break, before
					// anything falls in.
					lock (Player.Sync) Assert.Equal(64 - c.broken, Count(game, p => p.blockType >= 0));
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void BlocksFallAndSlideDiagonallyUnderWalls()
		{
			Server server;
			TestGame.StartToMain(out server, "falls");
			try
			{
				// under a hole, 64 takes 53's block (colour 0) from the side; 65 takes 55's (colour 2) from above
				GameScene game = Load(Map(new[] { "54=.", "64=5", "65=5", "76=5" }.Concat(Spare).ToArray()));
				Swap(game, 76, 66);
				lock (Player.Sync) Assert.Equal((0, 2, 0), (At(game, 64).blockType, At(game, 65).blockType, Count(game, p => p.blockType == 5)));
				// a live top row without makers stays empty once matched
				game = Load(Map(new[] { "14=5", "15=5", "26=5" }.Concat(Spare).ToArray(), top: 1));
				Swap(game, 26, 16);
				lock (Player.Sync) Assert.Equal(new[] { -1, -1, -1 }, new[] { 14, 15, 16 }.Select(l => At(game, l).blockType));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void ObstaclesTakeDamageFromMatchesAndNearMatches()
		{
			Server server;
			TestGame.StartToMain(out server, "obstacles");
			try
			{
				// the match 63-65; ice and snare under it, rock, jelly, drum and a ninja next to it, snare and ice next to it too
				string map = Map(new[] { "63=5", "65=5", "74=5", "63:iceLevel=2", "65:treeLevel=2", "53:rockLevel=2", "54:waterLevel=1",
					"55:instrumentLevel=1", "55:instrumentType=1", "62:monsterType=1", "62:monsterHP=3", "62:monsterTurn=5",
					"66:treeLevel=1", "73:iceLevel=1" }.Concat(Spare).ToArray(), "{\"type\":0,\"goal\":5},{\"type\":31,\"goal\":2}");
				// Laon Gangster's passive skill doubles the damage to monsters
				foreach (var (character, hp) in new[] { ("LEBAO_DEFAULT", 2), ("LAON_GANGSTER", 1) })
				{
					// The character must be chosen before the scene loads.
					lock (Player.Sync) UserPreference.Instance.SetSelectCharacter(character);
					GameScene game = Load(map);
					Swap(game, 74, 64, true);
					lock (Player.Sync)
					{
						Assert.Equal((1, 1, 5), (At(game, 63).iceLevel, At(game, 65).bindLevel, At(game, 65).blockType));
						Assert.Equal((1, 0, 0), (At(game, 53).rockLevel, At(game, 54).jellyLevel, At(game, 55).instrumentLevel));
						Assert.Equal(hp, At(game, 62).spotBase.monsterSelecter.GetComponent<Selecter>().Monsters[0].GetComponent<Monster>().currentHP);
						Assert.Equal((1, 1), (At(game, 66).bindLevel, At(game, 73).iceLevel));
						// The mission goals 5 and 2 each drop by one.
						Assert.Equal((4, 1), (game.missionMgr.missions[0].GetRemainCount(), game.missionMgr.missions[1].GetRemainCount()));
					}
				}
				// at the turn's end jelly spreads to one block next to it: 16 jellies in rows 5-8, with 60 such blocks, away from the match 21-23
				GameScene jelly = Load(Map(Enumerable.Range(51, 38).Where(l => l % 10 > 0 && l % 10 < 9 && (l / 10 + l % 10) % 2 == 0)
					.Select(l => l + ":waterLevel=1").Concat(new[] { "21=5", "22=5", "33=5" }).Concat(Spare).ToArray()));
				Swap(jelly, 33, 23);
				lock (Player.Sync) Assert.Equal(17, Count(jelly, p => p.isJelly()));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void MissionsCountWhatTheyName()
		{
			Server server;
			TestGame.StartToMain(out server, "missions");
			try
			{
				// colour 6, style-1 specials used, gold used, crayons dropped
				GameScene game = Load(Map(new[] { "44=G", "45=6", "28=6", "32=6", "86=9", "96:receiveLoc=100", "95=5", "96=5", "87=5" }.Concat(Spare).ToArray(),
					"{\"type\":8,\"goal\":10},{\"type\":10,\"goal\":3},{\"type\":14,\"goal\":2},{\"type\":28,\"goal\":2}"));
				Swap(game, 44, 45);
				Swap(game, 87, 97);
				// The goals 10, 3, 2 and 2 drop by 3 sixes, no style-1 specials, one gold and one
				// crayon.
				lock (Player.Sync) Assert.Equal(new[] { 7, 3, 1, 1 }, game.missionMgr.missions.Select(m => m.GetRemainCount()));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void ScoreAndStarsCountEveryThresholdPassed()
		{
			Server server;
			TestGame.StartToMain(out server, "stars");
			try
			{
				// a three (100 + 3 x 10) clears the stage; the one move left gives 1000 in the bonus time, past two thresholds
				GameScene game = Load(Map(new[] { "51=5", "52=5", "63=5" }, "{\"type\":7,\"goal\":3}", 2, "100,500,1000,1200"));
				Swap(game, 63, 53);
				Assert.True(TestGame.Run(() => Player.RequestedScene == "Test", 3000));
				lock (Player.Sync)
				{
					Assert.Equal("1130", game.scoreMgr.ift.GetComponentInChildren<UnityEngine.UI.Text>().text);
					// 1130 passes 100, 500 and 1000 but not 1200, so 3. The count is a private
					// field, read by reflection.
					Assert.Equal(3, (int)typeof(GameScene).GetField("curPointGoalCnt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game));
				}
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		[Fact]
		public void BoardWithNoMoveLeftShuffles()
		{
			Server server;
			TestGame.StartToMain(out server, "shuffle");
			try
			{
				// two rows; once the only three is played the rest has no move
				GameScene game = Load(Map(new[] { "91=5", "92=5", "83=5" }, top: 8));
				Swap(game, 83, 93, true);
				Assert.True(TestGame.Run(() => Player.Live<TextEffect>().Any(t => t.name == "Shuffle(Clone)"), 300));
				Assert.Empty(Player.Errors);
			}
			finally { server.Stop(); }
		}

		// The colour that a swap of two spots (indexes) lines up in three or in a square, else -1.
		internal static int Matched(Spot[] s, int i, int j)
		{
			// Gold and higher types count as no colour, as do empty spots (-1).
			int[] t = s.Select(p => p.blockType < 8 ? p.blockType : -1).ToArray();
			t[i] = s[j].blockType < 8 ? s[j].blockType : -1;
			t[j] = s[i].blockType < 8 ? s[i].blockType : -1;
			Func<int, int, bool> same = (a, b) => t[a] == t[b];
			// The whole board is scanned, so a line anywhere counts, not only one through i or j.
			// The bounds keep k + 2, k + 16 and k + 9 on the same row and inside the 72 spots.
			for (int k = 0; k < 72; k++)
				if (t[k] >= 0 && ((k % 8 < 6 && same(k, k + 1) && same(k, k + 2)) || (k < 56 && same(k, k + 8) && same(k, k + 16))
					|| (k % 8 < 7 && k < 63 && same(k, k + 1) && same(k, k + 8) && same(k, k + 9)))) return t[k];
			return -1;
		}

		// The locations of a swap a player can make (sideways, up or down, or across a free corner) that lines up three (preferring a colour, if asked), or null.
		internal static int[] FindMove(Spot[] s, Func<int, bool> prefer = null)
		{
			int[] found = null;
			for (int i = 0; i < 72; i++)
				foreach (int j in new[] { i + 1, i + 8, i + 9, i + 7 })
				{
					// Apart from straight down, the columns must differ by exactly 1. This stops i
					// + 1 or a diagonal wrapping to the next row: index 7 (column 7) and index 8
					// (column 0) differ by 7.
					if (j >= 72 || (j != i + 8 && Math.Abs(j % 8 - i % 8) != 1) || !s[i].CanMove() || !s[j].CanMove() || s[i].IsCrayon() || s[j].IsCrayon()) continue;
					if (!s[i].spotMgr.squareMgr.CanMove(Context.TransferIdxToLoc(i, 8), Context.TransferIdxToLoc(j, 8))) continue;
					// Gold or two specials always act, so they are given 8 as their colour.
					int c = s[i].blockType == 8 || s[j].blockType == 8 || (s[i].IsSpecialBlock() && s[j].IsSpecialBlock()) ? 8 : Matched(s, i, j);
					// The first move found is kept unless a later one has the preferred colour;
					// the first preferred move returns at once.
					if (c < 0 || (found != null && (prefer == null || !prefer(c)))) continue;
					found = new[] { Context.TransferIdxToLoc(i, 8), Context.TransferIdxToLoc(j, 8) };
					if (prefer == null || prefer(c)) return found;
				}
			return found;
		}
	}
}

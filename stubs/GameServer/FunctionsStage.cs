// Stands in for the game server's stage and mission functions: the stage list of every map, the user's stage records and lastStage, map-clear missions.
using System;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		// 15 stages for each map of the setting file, then 5 for each event map of data.json; rewards cycle through stageRewards.
		private Json StageMgntSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray(), rw = (JsonArray)data.Get("stageRewards"), ev = (JsonArray)data.Get("eventMaps");
			for (int m = 0; m < mapNames.Count; m++) {
				for (int s = 1; s <= 15; s++) {
					a.Add(Obj("idx", a.Size() + 1, "code", string.Format("STAGE_{0:00}_{1:00}", m + 1, s), "name", mapNames[m], "customType", rw.GetString(a.Size() % rw.Size())));
				}
			}
			for (int e = 0; e < ev.Size(); e++) {
				string name = string.Format("Event_{0:00}", ev.GetInt(e) % 100);
				for (int s = 1; s <= 5; s++) {
					a.Add(Obj("idx", a.Size() + 1, "code", "STAGE_" + name + "_0" + s, "name", name, "customType", rw.GetString(a.Size() % rw.Size())));
				}
			}
			return a;
		}

		private Json AppIdStageSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			foreach (var st in u.Stages) {
				a.Add(Obj("code", st.Key, "state", st.Value.State, "rewardState", st.Value.RewardState, "score", st.Value.Score, "grade", st.Value.Grade));
			}
			return a;
		}

		// keeps the best state, score, grade and reward state; lastStage only moves forward.
		private Json AppIdStageUpdt(User u, JsonObject p) {
			StageRecord st;
			if (!u.Stages.TryGetValue(p.GetString("code"), out st)) {
				u.Stages[p.GetString("code")] = st = new StageRecord();
			}
			st.State = Math.Max(st.State, p.GetInt("state"));
			st.Score = Math.Max(st.Score, p.GetInt("score"));
			st.Grade = Math.Max(st.Grade, p.GetInt("grade"));
			st.RewardState = Math.Max(st.RewardState, p.GetInt("rewardState"));
			string last = p.GetString("lastStage");
			if (last != null && (u.LastStage == null || string.CompareOrdinal(last, u.LastStage) > 0)) {
				u.LastStage = last;
			}
			return Ok();
		}

		private Json MissionMgntSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			for (int m = 1; m <= mapNames.Count; m++) {
				a.Add(Obj("code", "MAP_CLEAR_" + m));
			}
			return a;
		}

		private Json MissionSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			foreach (var m in u.Missions) {
				a.Add(Obj("code", m.Key, "currentValue", m.Value[0], "rewardState", m.Value[1]));
			}
			return a;
		}

		private int[] Mission(User u, string code) {
			int[] m;
			if (!u.Missions.TryGetValue(code, out m)) {
				u.Missions[code] = m = new int[2];
			}
			return m;
		}

		private Json MissionUpdt(User u, JsonObject p) {
			int[] m = Mission(u, p.GetString("code"));
			m[0] = Math.Max(m[0], p.GetInt("currentValue"));
			return Ok();
		}

		// a completed mission's reward goes to the mail once.
		private Json MissionRewardUpdt(User u, JsonObject p) {
			int[] m = Mission(u, p.GetString("code"));
			if (m[0] == 0 || m[1] > 0 || !Grant(u, p.GetString("code"), true)) {
				return null;
			}
			m[1] = 1;
			return Ok();
		}

		private Json RewardSelt(User u, JsonObject p) {
			JsonArray r = Rewards(p.GetString("rewardCode")), a = new JsonArray();
			for (int i = 0; r != null && i < r.Size(); i++) {
				a.Add(Obj("code", ((JsonObject)r.Get(i)).GetString("code"), "minAmount", ((JsonObject)r.Get(i)).GetInt("amount")));
			}
			return r == null ? null : a;
		}
	}
}

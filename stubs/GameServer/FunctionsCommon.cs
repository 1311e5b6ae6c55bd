// Stands in for the game server's catalogue and bookkeeping: its own data.json, the prices read from the client's setting file, goods, hearts, rewards and mail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		private JsonObject data;
		private Dictionary<string, int[]> shopPrices = new Dictionary<string, int[]>();
		private Dictionary<string, int[]> nextMaps = new Dictionary<string, int[]>();
		private List<string> mapNames = new List<string>();
		private List<string> attendance = new List<string>();
		private int nextMailKey = 1, nextPayKey = 1;

		partial void RegisterFunctions() {
			LoadData();
			Reg("USR", LoginUpdt, AppIdConnLogInsrt, GameUserIdUpdt);
			Reg("RNK", AppIdRankSelt);
			Reg("SNG", CheckMaintenance, UserGameSelt, UserGameUpdt2, CashProductList, ItemSaleListSelt, NotifySelt, CashProdRewardListSelt,
				Type201EventSelt, GameLogDailyStatsUpdt, StageMgntSelt, AppIdStageSelt, AppIdStageUpdt, MissionMgntSelt, MissionSelt, MissionUpdt,
				MissionRewardUpdt, RewardSelt, ItemMyListSelt, ItemMyUpdt, ItemPirodoUpdt, ItemPurchase, RewardGive, ProdCodePaymentBegin,
				ReceiptVerify, CashPointFreeCharge, BuildItemInit, BuildItemMyListSelt, BuildItemMyUpdt, CoptEvent, MsgSeltPage, MsgUpdt2,
				MsgSendByCode, EachGameUsersInfo, FriendListSelt2, ItemPirodoGiftUpdt, FriendDel, AppIdRandomFriendsSelt, FriendRequest,
				FriendAdd, FriendAccept, SearchUserByPriId);
		}

		private void Reg(string svc, params Handler[] hs) {
			foreach (Handler h in hs) {
				functions[svc + ":" + h.Method.Name] = h;
			}
		}

		// data.json sits beside this program's sources; the setting file is {"<asset>": content} with the client's Shop_Item, NEXT_MAP, maps and ATTENDANCE_EVENT.
		private void LoadData() {
			data = (JsonObject)Json.Parse(File.ReadAllText(Path.Combine(DataDir, "..", "..", "stubs", "GameServer", "data.json")));
			string file = Path.Combine(DataDir, "AssetBundles", "Data", "setting.asb");
			if (!File.Exists(file)) {
				Console.WriteLine("no setting file: " + file);
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				foreach (JsonProperty asset in doc.RootElement.EnumerateObject()) {
					string text = asset.Value.ValueKind == JsonValueKind.String ? asset.Value.GetString() : asset.Value.GetRawText();
					JsonObject set = (JsonObject)Json.Parse(text);
					using (JsonDocument keys = JsonDocument.Parse(text)) {
						foreach (JsonProperty p in keys.RootElement.EnumerateObject()) {
							JsonArray arr = set.Get(p.Name) as JsonArray;
							for (int i = 0; arr != null && i < arr.Size(); i++) {
								JsonObject e = arr.Get(i) as JsonObject;
								if (p.Name == "ATTENDANCE_EVENT") {
									attendance.Add(arr.GetString(i));
								} else if (e == null) {
								} else if (p.Name == "Shop_Item") {
									shopPrices[e.GetString("ID")] = new int[] { e.GetInt("price"), e.GetInt("combinePrice"), e.GetInt("inGamePrice") };
								} else if (p.Name == "NEXT_MAP") {
									nextMaps[e.GetString("code")] = new int[] { e.GetInt("coin"), e.GetInt("emerald") };
								} else if (e.GetString("mapcnt") != null) {
									mapNames.Add(e.GetString("name"));
								}
							}
						}
					}
					break;
				}
			}
		}

		partial void OnNewUser(User user) {
			JsonArray start = (JsonArray)data.Get("start");
			user.HeartAt = Now.AddMinutes(data.GetInt("heartMinutes"));
			for (int i = 0; i < start.Size(); i++) {
				Give(user, ((JsonObject)start.Get(i)).GetString("code"), ((JsonObject)start.Get(i)).GetInt("amount"));
			}
		}

		private static JsonObject Obj(params object[] kv) {
			JsonObject o = new JsonObject();
			for (int i = 0; i < kv.Length; i += 2) {
				if (kv[i + 1] != null) {
					o.Put((string)kv[i], kv[i + 1]);
				}
			}
			return o;
		}

		private static JsonObject Ok() {
			return new JsonObject();
		}

		private void Give(User u, string code, int amount) {
			if (code == "HEART_INFINITE") {
				u.InfiniteEnd = (u.InfiniteEnd > Now ? u.InfiniteEnd : Now).AddMinutes(amount);
				return;
			}
			if (code == "HEART") {
				Refill(u);
			}
			u.Goods[code] = u.Count(code) + amount;
		}

		private bool Take(User u, string code, int amount) {
			if (code == "HEART") {
				Refill(u);
			}
			if (u.Count(code) < amount) {
				return false;
			}
			Give(u, code, -amount);
			return true;
		}

		// hearts below the cap come back one per heartMinutes on the server's clock; HeartAt is when the next one is due.
		private void Refill(User u) {
			TimeSpan step = TimeSpan.FromMinutes(data.GetInt("heartMinutes"));
			while (u.Count("HEART") < data.GetInt("heartMax") && Now >= u.HeartAt) {
				u.Goods["HEART"] = u.Count("HEART") + 1;
				u.HeartAt += step;
			}
			if (u.Count("HEART") >= data.GetInt("heartMax")) {
				u.HeartAt = Now + step;
			}
		}

		// a reward code is listed in data.json (exactly, or by its family without the last "_n"), or reads "<PREFIX>_<CODE>_<amount>".
		private JsonArray Rewards(string code) {
			JsonObject table = (JsonObject)data.Get("rewards");
			int cut = code.LastIndexOf('_');
			JsonArray r = (JsonArray)(table.Get(code) ?? (cut > 0 ? table.Get(code.Substring(0, cut)) : null));
			string[] p = code.Split('_');
			int n;
			if (r == null && p.Length > 2 && int.TryParse(p[p.Length - 1], out n)) {
				r = new JsonArray();
				r.Add(Obj("code", string.Join("_", p, 1, p.Length - 2), "amount", n));
			}
			return r;
		}

		private bool Grant(User u, string rewardCode, bool toMail) {
			JsonArray r = Rewards(rewardCode);
			for (int i = 0; r != null && i < r.Size(); i++) {
				JsonObject g = (JsonObject)r.Get(i);
				if (toMail) {
					SendMail(u, rewardCode, g.GetString("code"), g.GetInt("amount"), 0, 2);
				} else {
					Give(u, g.GetString("code"), g.GetInt("amount"));
				}
			}
			return r != null;
		}

		private void SendMail(User to, string code, string attach, int amount, int from, int type) {
			JsonObject subjects = (JsonObject)data.Get("mailSubjects");
			to.Mails.Insert(0, new Mail { RecKey = "" + nextMailKey++, Code = code, Subject = subjects.GetString(code) ?? subjects.GetString("default"),
				AttachCode = attach ?? "", Amount = amount, FromUserKey = from, Type = type, DateEnd = Now.AddDays(data.GetInt("mailDays")) });
		}

		private User Find(JsonObject p, string key) {
			User u;
			Users.TryGetValue(p.GetInt(key), out u);
			return u;
		}
	}
}

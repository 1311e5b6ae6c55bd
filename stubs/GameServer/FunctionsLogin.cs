// Stands in for the game server's login and profile functions: login with monthly attendance, nickname, user game info, shop lists and notices.
using System;
using System.Text;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		// the first login of a day stamps the month's attendance (up to 28 days), grants that day's ATTENDANCE_EVENT gift "<CODE>_<n>" and flags it with type 201;
		// dateLastConn is this login's time, the client's "today".
		private Json LoginUpdt(User u, JsonObject p) {
			u.LastConn = Now;
			JsonArray events = new JsonArray();
			if (u.AttendDate != Now.Date) {
				if (u.AttendDate.Year != Now.Year || u.AttendDate.Month != Now.Month) {
					u.AttendCnt = 0;
				}
				if (u.AttendCnt < Math.Min(28, attendance.Count)) {
					string gift = attendance[u.AttendCnt++];
					u.AttendDate = Now.Date;
					Give(u, gift.Substring(0, gift.IndexOf('_')), int.Parse(gift.Substring(gift.IndexOf('_') + 1)));
					events.Add(Obj("type", 201));
				}
			}
			Results.Put("eventResult", events);
			return Obj("userId", u.UserId, "manner", 0, "dateLastConn", Date(u.LastConn));
		}

		private Json AppIdConnLogInsrt(User u, JsonObject p) {
			return Ok();
		}

		private Json GameUserIdUpdt(User u, JsonObject p) {
			try {
				u.UserId = Encoding.UTF8.GetString(Convert.FromBase64String(p.GetString("userId")));
			} catch (FormatException) {
				u.UserId = p.GetString("userId");
			}
			return Ok();
		}

		private Json CheckMaintenance(User u, JsonObject p) {
			return Ok();
		}

		private Json UserGameSelt(User u, JsonObject p) {
			return Obj("lastStage", u.LastStage, "chrScore", u.ChrScore);
		}

		// sets the selected character, and the ranking score when one is sent.
		private Json UserGameUpdt2(User u, JsonObject p) {
			u.ChrScore = p.GetString("chrScore") ?? u.ChrScore;
			if (p.GetString("score") != null) {
				u.RankScore = p.GetInt("score");
				u.RankDate = Now;
			}
			return Ok();
		}

		private Json CashProductList(User u, JsonObject p) {
			return data.Get("cashProducts");
		}

		private Json ItemSaleListSelt(User u, JsonObject p) {
			return data.Get("saleList");
		}

		private Json CashProdRewardListSelt(User u, JsonObject p) {
			return data.Get("cashProdRewards");
		}

		// notice image paths are served by this server's own HTTP host.
		private Json NotifySelt(User u, JsonObject p) {
			JsonArray src = (JsonArray)data.Get("notices"), res = new JsonArray();
			for (int i = 0; i < src.Size(); i++) {
				JsonObject n = (JsonObject)src.Get(i);
				res.Add(Obj("type", n.GetInt("type"), "url", "http://127.0.0.1:" + HttpPort + "/" + n.GetString("url"), "notiContents", n.GetString("notiContents"), "recKey", n.GetString("recKey")));
			}
			return res;
		}

		private Json Type201EventSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			if (u.AttendCnt > 0 && u.AttendDate.Year == Now.Year && u.AttendDate.Month == Now.Month) {
				a.Add(Obj("eventCnt", u.AttendCnt));
			}
			return a;
		}

		private Json GameLogDailyStatsUpdt(User u, JsonObject p) {
			return Ok();
		}
	}
}

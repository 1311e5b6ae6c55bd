// Stands in for the game server's social functions: mail, friends and friend requests between users, heart gifts, user search, ranking.
using System;
using System.Collections.Generic;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		// newest first; expired mail is dropped.
		private Json MsgSeltPage(User u, JsonObject p) {
			u.Mails.RemoveAll(m => m.DateEnd <= Now);
			int size = Math.Max(1, p.GetInt("pageSize")), from = (Math.Max(1, p.GetInt("pageNo")) - 1) * size;
			JsonArray a = new JsonArray();
			for (int i = from; i < Math.Min(u.Mails.Count, from + size); i++) {
				Mail m = u.Mails[i];
				a.Add(Obj("recKey", m.RecKey, "state", m.State, "type", m.Type, "code", m.Code, "subject", m.Subject, "msgContents", "", "subContents", "",
					"attachmentCode", m.AttachCode, "fromUserKey", m.FromUserKey, "attachmentAmount", m.Amount, "dateEnd", Date(m.DateEnd)));
			}
			return a;
		}

		// state 3 receives the attachment and removes the mail; other states mark it.
		private Json MsgUpdt2(User u, JsonObject p) {
			Mail m = u.Mails.Find(x => x.RecKey == p.GetString("recKey"));
			if (m == null) {
				return null;
			}
			if (p.GetInt("state") == 3) {
				u.Mails.Remove(m);
				if (m.Amount > 0) {
					Give(u, m.AttachCode, m.Amount);
				}
			} else {
				m.State = Math.Max(m.State, p.GetInt("state"));
			}
			return Ok();
		}

		// mail from this user to params.userKey with the attachment given.
		private Json MsgSendByCode(User u, JsonObject p) {
			User to = Find(p, "userKey");
			JsonObject at = p.Get("attachment") as JsonObject ?? new JsonObject();
			if (to == null) {
				return null;
			}
			SendMail(to, p.GetString("code"), at.GetString("code"), at.GetInt("amount"), u.UserKey, p.GetInt("type"));
			return Ok();
		}

		private JsonObject Info(User f) {
			return Obj("userKey", f.UserKey, "userId", f.UserId, "chrScore", f.ChrScore);
		}

		private Json EachGameUsersInfo(User u, JsonObject p) {
			JsonArray keys = p.Get("userKeys") as JsonArray ?? new JsonArray();
			JsonObject o = new JsonObject();
			User f;
			for (int i = 0; i < keys.Size(); i++) {
				if (Users.TryGetValue(keys.GetInt(i), out f)) {
					o.Put("" + f.UserKey, Obj("eachUserGameSelt", Obj("userId", f.UserId, "chrScore", f.ChrScore, "priId", f.PriId, "lastStage", f.LastStage)));
				}
			}
			return o;
		}

		// dateGift: when this user last sent that friend a heart.
		private Json FriendListSelt2(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			DateTime gift;
			foreach (int k in u.Friends) {
				JsonObject f = Info(Users[k]);
				if (u.GiftDates.TryGetValue(k, out gift)) {
					f.Put("dateGift", Date(gift));
				}
				a.Add(f);
			}
			return a;
		}

		private Json ItemPirodoGiftUpdt(User u, JsonObject p) {
			u.GiftDates[p.GetInt("toUserKey")] = Now;
			return Ok();
		}

		private Json FriendDel(User u, JsonObject p) {
			User f = Find(p, "friend");
			u.Friends.Remove(p.GetInt("friend"));
			if (f != null) {
				f.Friends.Remove(u.UserKey);
			}
			return Ok();
		}

		private Json AppIdRandomFriendsSelt(User u, JsonObject p) {
			List<User> others = new List<User>();
			foreach (User f in Users.Values) {
				if (f != u && !u.Friends.Contains(f.UserKey)) {
					others.Insert(rnd.Next(others.Count + 1), f);
				}
			}
			JsonArray a = new JsonArray();
			for (int i = 0; i < Math.Min(others.Count, p.GetInt("count")); i++) {
				a.Add(Info(others[i]));
			}
			return a;
		}

		// a FRIEND_REQUEST mail to the other user, unless they are friends or one is pending.
		private Json FriendRequest(User u, JsonObject p) {
			User f = Find(p, "friend");
			if (f == null || f == u) {
				return null;
			}
			if (!u.Friends.Contains(f.UserKey) && f.Mails.Find(m => m.Code == "FRIEND_REQUEST" && m.FromUserKey == u.UserKey) == null) {
				SendMail(f, "FRIEND_REQUEST", "", 0, u.UserKey, 1);
			}
			return Ok();
		}

		private Json FriendAdd(User u, JsonObject p) {
			User f = Find(p, "friend");
			if (f == null || f == u) {
				return null;
			}
			u.Friends.Add(f.UserKey);
			f.Friends.Add(u.UserKey);
			return Ok();
		}

		private Json FriendAccept(User u, JsonObject p) {
			Mail m = u.Mails.Find(x => x.RecKey == p.GetString("recKey") && x.Code == "FRIEND_REQUEST");
			User f;
			if (m == null) {
				return null;
			}
			u.Mails.Remove(m);
			if (p.GetString("accept") == "Y" && Users.TryGetValue(m.FromUserKey, out f)) {
				u.Friends.Add(f.UserKey);
				f.Friends.Add(u.UserKey);
			}
			return Ok();
		}

		private Json SearchUserByPriId(User u, JsonObject p) {
			foreach (User f in Users.Values) {
				if (f.PriId == p.GetString("priId")) {
					return Obj("user", f.PriId, "userKey", f.UserKey, "name", f.UserId);
				}
			}
			return Obj("user", "nodata");
		}

		// with a userKey: that user's own row (with rankDate); otherwise a page of all users by score.
		private Json AppIdRankSelt(User u, JsonObject p) {
			List<User> all = new List<User>(Users.Values);
			all.Sort((a, b) => a.RankScore != b.RankScore ? b.RankScore.CompareTo(a.RankScore) : a.UserKey.CompareTo(b.UserKey));
			JsonArray r = new JsonArray();
			if (p.GetString("userKey") != null) {
				JsonObject me = Rank(u, all.IndexOf(u) + 1);
				me.Put("rankDate", Date(Now));
				r.Add(me);
				return r;
			}
			int size = Math.Max(1, p.GetInt("pageSize")), from = (Math.Max(1, p.GetInt("pageNo")) - 1) * size;
			for (int i = from; i < Math.Min(all.Count, from + size); i++) {
				r.Add(Rank(all[i], i + 1));
			}
			return r;
		}

		private JsonObject Rank(User f, int ranking) {
			return Obj("userKey", f.UserKey, "userId", f.UserId, "chrScore", f.ChrScore, "rankScore", f.RankScore, "ranking", ranking);
		}
	}
}

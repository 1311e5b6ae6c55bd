// Stands in for the game server's per-user game state: goods, characters, stages, mail, friends, ranking, missions, attendance.
using System;
using System.Collections.Generic;

namespace GameServer {
	public partial class User {
		public Dictionary<string, int> Goods = new Dictionary<string, int>();
		public Dictionary<string, int> ItemKeys = new Dictionary<string, int>();
		public DateTime HeartAt, InfiniteEnd;
		public Dictionary<string, int> Chars = new Dictionary<string, int>();
		public string LastStage;
		public string ChrScore = "DEFAULT";
		public Dictionary<string, StageRecord> Stages = new Dictionary<string, StageRecord>();
		public List<Mail> Mails = new List<Mail>();
		public HashSet<int> Friends = new HashSet<int>();
		public Dictionary<int, DateTime> GiftDates = new Dictionary<int, DateTime>();
		public int RankScore;
		public DateTime RankDate;
		public Dictionary<string, int[]> Missions = new Dictionary<string, int[]>();
		public int AttendCnt;
		public DateTime AttendDate, LastConn;
		public HashSet<string> Coupons = new HashSet<string>();
		public Dictionary<string, string> Payments = new Dictionary<string, string>();

		public int Count(string code) {
			int n;
			return Goods.TryGetValue(code, out n) ? n : 0;
		}

		public int ItemKey(string code) {
			int k;
			if (!ItemKeys.TryGetValue(code, out k)) {
				ItemKeys[code] = k = ItemKeys.Count + 1;
			}
			return k;
		}
	}

	public class StageRecord {
		public int State, RewardState, Score, Grade;
	}

	public class Mail {
		public string RecKey, Code, Subject, AttachCode;
		public int State, Type, Amount, FromUserKey;
		public DateTime DateEnd;
	}
}

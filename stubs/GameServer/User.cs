// Stands in for the game server's user record: the account fields of the connect reply; game state is in the other partial files.
using System.Collections.Generic;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class User {
		public int UserKey;
		public string UserId;
		public string PriId;
		public string Name;
		public string CustKey;
		public string RecKey;
		public string StayMon;
		public string StayLoginKey;
		public long SessKey;
		public Queue<JsonObject> Events = new Queue<JsonObject>();
	}
}

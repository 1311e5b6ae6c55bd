// Stands in for the game server's inventory and shop functions: items and hearts, purchases, rewards, real-money payments, characters, coupons.
using System;
using TORLATIA.Net.JsonBase;

namespace GameServer {
	public partial class Server {
		private static readonly string[] Basics = { "COIN", "EMERALD", "HEART", "ROLLKEY" };

		// BASIC coins, emeralds, hearts (dateEnd: next heart) and roulette keys, HEART_INFINITE, every Shop_Item of the setting file as ITEM, anything else as ETC.
		private Json ItemMyListSelt(User u, JsonObject p) {
			Refill(u);
			JsonArray a = new JsonArray();
			foreach (string c in Basics) {
				string next = c == "HEART" ? Date(u.Count(c) < data.GetInt("heartMax") ? u.HeartAt : Now) : null;
				a.Add(Obj("customType", "BASIC", "code", c, "amount", u.Count(c), "recKey", u.ItemKey(c), "dateEnd", next));
			}
			if (u.InfiniteEnd != default(DateTime)) {
				a.Add(Obj("customType", "ITEM", "code", "HEART_INFINITE", "dateEnd", Date(u.InfiniteEnd)));
			}
			foreach (string c in shopPrices.Keys) {
				a.Add(Obj("customType", "ITEM", "code", c, "type", 1, "recKey", u.ItemKey(c), "amount", u.Count(c), "lev", 0));
			}
			foreach (var g in u.Goods) {
				if (Array.IndexOf(Basics, g.Key) < 0 && !shopPrices.ContainsKey(g.Key)) {
					a.Add(Obj("customType", "ETC", "code", g.Key, "recKey", u.ItemKey(g.Key), "amount", g.Value));
				}
			}
			return a;
		}

		private Json ItemMyUpdt(User u, JsonObject p) {
			int n = p.GetInt("amount");
			if (n < 0 && !Take(u, p.GetString("code"), -n)) {
				return null;
			}
			if (n > 0) {
				Give(u, p.GetString("code"), n);
			}
			return Ok();
		}

		// a play start spends a heart, unless unlimited hearts are running.
		private Json ItemPirodoUpdt(User u, JsonObject p) {
			int n = p.GetInt("amount");
			if (n < 0 && u.InfiniteEnd <= Now && !Take(u, "HEART", -n)) {
				return null;
			}
			if (n > 0) {
				Give(u, "HEART", n);
			}
			return Ok();
		}

		// the price: NEXTMAP_<PAY>_n from the setting's NEXT_MAP of the current map; <Shop_Item>_1/_5/_INGAME from its price/combinePrice/inGamePrice
		// in emeralds; a sale-list code; data.json purchases; else "<NAME>_<PAY>_<price>" (PAY = COIN, EMERALD or ROLLKEY).
		private Json ItemPurchase(User u, JsonObject p) {
			string code = p.GetString("code"), pay = null, goods = null;
			string[] part = code.Split('_');
			string item = code.Substring(0, Math.Max(0, code.LastIndexOf('_')));
			int price = 0, amount = 0, n;
			int[] nm;
			JsonObject sale = Sale(code), fix = ((JsonObject)data.Get("purchases")).Get(code) as JsonObject;
			if (code.StartsWith("NEXTMAP_") && u.LastStage != null && nextMaps.TryGetValue("NEXT_MAP_" + int.Parse(u.LastStage.Substring(6, 2)), out nm)) {
				pay = part[1];
				price = pay == "COIN" ? nm[0] : nm[1];
			} else if (shopPrices.ContainsKey(item) && Array.IndexOf(new[] { "1", "5", "INGAME" }, part[part.Length - 1]) >= 0) {
				int k = Array.IndexOf(new[] { "1", "5", "INGAME" }, part[part.Length - 1]);
				pay = "EMERALD";
				price = shopPrices[item][k];
				goods = item;
				amount = k == 1 ? 5 : 1;
			} else if (sale != null) {
				pay = sale.GetString("payCode");
				price = sale.GetInt("payAmount");
				goods = part[0];
				amount = sale.GetInt("amount");
			} else if (fix != null) {
				pay = fix.GetString("payCode");
				price = fix.GetInt("payAmount");
			} else if (part.Length > 2 && int.TryParse(part[part.Length - 1], out n) && Array.IndexOf(new[] { "COIN", "EMERALD", "ROLLKEY" }, part[part.Length - 2]) >= 0) {
				pay = part[part.Length - 2];
				price = n;
			}
			if (pay == null || !Take(u, pay, price)) {
				return null;
			}
			if (goods != null) {
				Give(u, goods, amount);
			}
			return Ok();
		}

		private JsonObject Sale(string code) {
			JsonArray list = (JsonArray)data.Get("saleList");
			for (int i = 0; i < list.Size(); i++) {
				if (((JsonObject)list.Get(i)).GetString("code") == code) {
					return (JsonObject)list.Get(i);
				}
			}
			return null;
		}

		// rewardLev 1 sends the goods to the mail, 0 puts them in the inventory.
		private Json RewardGive(User u, JsonObject p) {
			return Grant(u, p.GetString("rewardCode"), p.GetInt("rewardLev") == 1) ? Ok() : null;
		}

		private Json ProdCodePaymentBegin(User u, JsonObject p) {
			if (Product(p.GetString("prodCode")) == null) {
				return null;
			}
			string key = "" + nextPayKey++;
			u.Payments[key] = p.GetString("prodCode");
			return Obj("recKey", key, "mon", Now.ToString("yyyyMM"));
		}

		// a begun payment ends once: paid (state "2" with the SDK's order "ORDER_<recKey>" for it) credits the product's emeralds and bonuses
		// and mails its package goods; anything else grants nothing.
		private Json ReceiptVerify(User u, JsonObject p) {
			string prod;
			if (!u.Payments.TryGetValue(p.GetString("recKey") ?? "", out prod)) {
				return null;
			}
			u.Payments.Remove(p.GetString("recKey"));
			if (p.GetString("state") == "2" && p.GetString("orderId") == "ORDER_" + p.GetString("recKey")) {
				Give(u, "EMERALD", Product(prod).GetInt("amount"));
				JsonArray bonus = (JsonArray)data.Get("cashProdRewards");
				for (int i = 0; i < bonus.Size(); i++) {
					JsonObject b = (JsonObject)bonus.Get(i);
					if (b.GetString("rewardCode") == prod) {
						Give(u, b.GetString("code"), b.GetInt("amount"));
					}
				}
				Grant(u, prod, true);
			}
			return Ok();
		}

		private JsonObject Product(string prodCode) {
			JsonArray list = (JsonArray)data.Get("cashProducts");
			for (int i = 0; i < list.Size(); i++) {
				if (((JsonObject)list.Get(i)).GetString("prodCode") == prodCode) {
					return (JsonObject)list.Get(i);
				}
			}
			return null;
		}

		private Json CashPointFreeCharge(User u, JsonObject p) {
			Give(u, p.GetString("code"), p.GetInt("amount"));
			return Ok();
		}

		private Json BuildItemInit(User u, JsonObject p) {
			if (!u.Chars.ContainsKey(p.GetString("code"))) {
				u.Chars[p.GetString("code")] = 1;
			}
			return Ok();
		}

		private Json BuildItemMyListSelt(User u, JsonObject p) {
			JsonArray a = new JsonArray();
			foreach (var c in u.Chars) {
				a.Add(Obj("customType", "BUILDING", "code", c.Key, "amount", c.Value));
			}
			return a;
		}

		// adds copies of a character (at most 30) and answers the whole inventory: items and characters.
		private Json BuildItemMyUpdt(User u, JsonObject p) {
			int n;
			u.Chars.TryGetValue(p.GetString("code"), out n);
			u.Chars[p.GetString("code")] = Math.Min(30, n + p.GetInt("amount"));
			JsonArray all = (JsonArray)ItemMyListSelt(u, p), chars = (JsonArray)BuildItemMyListSelt(u, p);
			for (int i = 0; i < chars.Size(); i++) {
				all.Add(chars.Get(i));
			}
			return all;
		}

		// the one coupon code of data.json sends its reward to the mail, once per user.
		private Json CoptEvent(User u, JsonObject p) {
			JsonObject c = (JsonObject)data.Get("coupon");
			string code = p.GetString("coptEventCode");
			if (code != c.GetString("code")) {
				return Obj("reqResult", "NO_EVENT");
			}
			if (!u.Coupons.Add(code)) {
				return Obj("reqResult", "ALREADY_GIVEN");
			}
			Grant(u, c.GetString("reward"), true);
			return Obj("reqResult", "SUCCESS");
		}
	}
}

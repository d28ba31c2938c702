// Stand-in for the game's server: the player's state, the asset tables it reads, and the plain
// effects that rewards and payments have on that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private JObject seed;
		private JObject st;
		private string token;   // the access token the last login gave; null before a login
		private Call current;   // the call being answered: where pushes go
		private long sessionId;
		private short sessionMusic, sessionDiff;
		private readonly Dictionary<string, JArray> tables = new Dictionary<string, JArray>();

		// ItemCategory (src/ApiProperty.cs) values the server gives or takes.
		private const int PaidDiamond = 1, FreeDiamond = 2, PaidRhythmPoint = 3, FreeRhythmPoint = 4, PaidHeadphone = 5, FreeHeadphone = 6,
			PaidRuby = 9, FreeRuby = 10, NicknameChanger = 11, PassTicket = 13, SelectCard = 23, SelectCardSelected = 24, Exp = 27, Profile = 28,
			CardInventoryExpand = 0;
		private static readonly int[] CardItems = { 14, 15, 16, 17, 18, 19, 20, 21, 22, 26, 29, 30, 31 };

		private void Load()
		{
			seed = JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "player.json")));
			st = (JObject)seed.DeepClone();
		}

		/// <summary>A copy of the player's state (the shape of data/player.json), for tests to compare with.</summary>
		public JObject Snapshot() { lock (sync) return (JObject)st.DeepClone(); }
		/// <summary>The session id of the stage now open (0 when none is).</summary>
		public long SessionId { get { return sessionId; } }

		private static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

		/// <summary>A data file's text. The attendance table is published month by month: "$YEAR" and "$MONTH"
		/// in it stand for the current month.</summary>
		private static string DataText(string file)
		{
			var now = DateTime.UtcNow;
			return File.ReadAllText(file).Replace("$YEAR", now.Year.ToString()).Replace("$MONTH", now.Month.ToString());
		}

		/// <summary>An asset table as the client downloads it (data/asset/&lt;key&gt;.bin: a JSON array of rows).</summary>
		private JArray Table(string key)
		{
			JArray t;
			if (!tables.TryGetValue(key, out t))
			{
				string file = Path.Combine(DataDir, "asset", key + ".bin");
				t = File.Exists(file) ? JArray.Parse(DataText(file)) : new JArray();
				tables[key] = t;
			}
			return t;
		}

		private JObject Row(string table, long code)
		{
			var row = Table(table).Children<JObject>().FirstOrDefault(r => (long)r["code"] == code);
			if (row == null) throw new ApiError(NotFound, table + " " + code + " not found");
			return row;
		}

		private long NextId() { long id = (long)st["nextObjectID"]; st["nextObjectID"] = id + 1; return id; }
		private JObject User { get { return (JObject)st["user"]; } }
		private JArray Arr(string key) { return (JArray)st[key]; }

		// ---- cards ----

		private JObject Card(long objectId)
		{
			var c = Arr("cards").Children<JObject>().FirstOrDefault(x => (long)x["objectID"] == objectId);
			if (c == null) throw new ApiError(-7000, "card " + objectId + " not found");
			return c;
		}

		/// <summary>The CardBalance row of a grade for an accrued exp: cardAccrueExp &lt;= exp &lt; cardAccrueExp + cardExp (cardExp 0 = open).</summary>
		private JObject Balance(int grade, int exp)
		{
			JObject found = null;
			foreach (JObject r in Table("cbd"))
			{
				if ((int)r["grade"] != grade) continue;
				int from = (int)r["cardAccrueExp"], len = (int)r["cardExp"];
				if (exp >= from && (len == 0 || exp < from + len)) found = r;
			}
			if (found == null) throw new ApiError(NotFound, "no card balance for grade " + grade);
			return found;
		}

		/// <summary>Sets level, energy and score from the balance row of the card's grade and exp, up to the grade's maxLevel.</summary>
		private void Settle(JObject card)
		{
			int grade = (int)card["grade"];
			int maxLevel = (int)Row("cgd", grade)["maxLevel"];
			var b = Balance(grade, (int)card["exp"]);
			if ((int)b["level"] > maxLevel)
			{
				b = Table("cbd").Children<JObject>().First(r => (int)r["grade"] == grade && (int)r["level"] == maxLevel);
				card["exp"] = (int)b["cardAccrueExp"];
			}
			card["level"] = (int)b["level"];
			card["energy"] = (int)b["energy"];
			card["score"] = (int)b["score"];
		}

		private JObject NewCard(long cardId, int grade)
		{
			Row("cdd", cardId);
			var b = Table("cbd").Children<JObject>().FirstOrDefault(r => (int)r["grade"] == grade && (int)r["level"] == 1);
			if (b == null) throw new ApiError(NotFound, "no card balance for grade " + grade);
			var c = new JObject
			{
				["objectID"] = NextId(), ["cardID"] = cardId, ["grade"] = grade, ["level"] = 1, ["exp"] = (int)b["cardAccrueExp"],
				["energy"] = (int)b["energy"], ["score"] = (int)b["score"], ["isEquip"] = false, ["isLock"] = false,
			};
			Arr("cards").Add(c);
			return c;
		}

		// ---- currencies ----

		private static readonly Dictionary<int, string[]> Wallet = new Dictionary<int, string[]>
		{
			{ PaidDiamond, new[] { "diamond", "freeDiamond" } }, { FreeDiamond, new[] { "diamond", "freeDiamond" } },
			{ PaidRhythmPoint, new[] { "rhythmPoint", "freeRhythmPoint" } }, { FreeRhythmPoint, new[] { "rhythmPoint", "freeRhythmPoint" } },
			{ PaidHeadphone, new[] { "headphone", "freeHeadphone" } }, { FreeHeadphone, new[] { "headphone", "freeHeadphone" } },
			{ PaidRuby, new[] { "ruby", "freeRuby" } }, { FreeRuby, new[] { "ruby", "freeRuby" } },
		};
		// The client's shortage codes (ResponseCode.NOT_ENOUGH_*).
		private static readonly Dictionary<string, int> Shortage = new Dictionary<string, int> { { "diamond", -6001 }, { "rhythmPoint", -6004 }, { "ruby", -6035 }, { "headphone", -6002 } };

		/// <summary>Takes a price in one currency, free part first (as UserControl's Decrease* does); refuses when the total is short.</summary>
		private void Pay(int category, int price)
		{
			string[] w;
			if (price <= 0) return;
			if (!Wallet.TryGetValue(category, out w)) throw new ApiError(BadParams, "not a currency: " + category);
			var u = User;
			int paid = (int)u[w[0]], free = (int)u[w[1]];
			if (paid + free < price) throw new ApiError(Shortage[w[0]], "not enough " + w[0]);
			int fromFree = Math.Min(free, price);
			u[w[1]] = free - fromFree;
			u[w[0]] = paid - (price - fromFree);
		}

		/// <summary>Gives an item (an ItemCategory) to the player and returns the RecentProvide the client reads.</summary>
		private JObject Give(int category, int quantity, string tag, long selected = 0)
		{
			var u = User;
			var p = new JObject { ["item"] = category, ["quantity"] = quantity, ["tag"] = tag };
			string[] w;
			if (Wallet.TryGetValue(category, out w)) { string k = IsPaid(category) ? w[0] : w[1]; u[k] = (int)u[k] + quantity; }
			else if (category == Exp) p["quantity"] = AddExp(quantity);
			else if (category == NicknameChanger) u["nicknameChanger"] = (int)u["nicknameChanger"] + quantity;
			else if (category == PassTicket) u["unlockTicket"] = (int)u["unlockTicket"] + quantity;
			else if (category == CardInventoryExpand) u["maxCardInvenCount"] = (int)u["maxCardInvenCount"] + quantity;
			else if (category == Profile)
			{
				if (!Arr("buyProfiles").Any(x => (long)x == selected)) Arr("buyProfiles").Add(selected);
				p["value"] = new JObject { ["profileCode"] = selected };
			}
			else if (category == SelectCard || category == SelectCardSelected || CardItems.Contains(category))
			{
				var cards = new JArray();
				for (int i = 0; i < quantity; i++) cards.Add(NewCard(PackCard(category, selected), PackGrade(category)));
				p["value"] = cards;
			}
			return p;
		}

		private static bool IsPaid(int category) { return category == PaidDiamond || category == PaidRhythmPoint || category == PaidHeadphone || category == PaidRuby; }

		/// <summary>The grade a pack names (CardPackC..R), else C.</summary>
		private static int PackGrade(int category) { return category >= 17 && category <= 21 ? category - 17 : 0; }

		/// <summary>The card a pack gives: the selected card when one is named, else the next card of the
		/// pack's type (Sign/Prism packs) in table order, going round.</summary>
		private long PackCard(int category, long selected)
		{
			if (selected > 0 || category == SelectCard || category == SelectCardSelected) return selected;
			int type = category == 30 ? 1 : category == 31 ? 2 : 0;
			var rows = Table("cdd").Children<JObject>().Where(r => (int)r["type"] == type).ToList();
			if (rows.Count == 0) rows = Table("cdd").Children<JObject>().ToList();
			int cursor = (int)(st["packCursor"] ?? 0);
			st["packCursor"] = cursor + 1;
			return (long)rows[cursor % rows.Count]["code"];
		}

		/// <summary>Gives an item named by a table row's item code (a ProvidableItem row: category, selectedCode).</summary>
		private JObject GiveItem(long itemCode, int quantity, string tag)
		{
			var item = Row("pid", itemCode);
			return Give((int)item["category"], quantity, tag, (long)item["selectedCode"]);
		}

		private int Category(long itemCode) { return (int)Row("pid", itemCode)["category"]; }

		/// <summary>Headphones recharge as the client counts them (UserControl.UpdateHeadphone: one per 300000 ms up to the level's headphoneMax).</summary>
		private void Recharge()
		{
			const long term = 300000;
			var u = User;
			int max = (int)Row("urd", (int)u["level"])["headphoneMax"];
			int total = (int)u["headphone"] + (int)u["freeHeadphone"];
			long last = (long)u["lastHeadphoneCharge"], now = Now;
			if (total >= max) { u["lastHeadphoneCharge"] = now; return; }
			long n = (now - last) / term;
			if (total + n < max) { u["freeHeadphone"] = (int)u["freeHeadphone"] + (int)n; u["lastHeadphoneCharge"] = last + n * term; }
			else { u["freeHeadphone"] = max - (int)u["headphone"]; u["lastHeadphoneCharge"] = now; }
		}

		/// <summary>The player as the client's Player reads it (favoriteCard is the whole card).</summary>
		private JObject Player()
		{
			var p = (JObject)User.DeepClone();
			p["favoriteCard"] = Card((long)st["favoriteCard"]).DeepClone();
			p["sns"] = st["account"]["sns"];
			return p;
		}

		/// <summary>The player as a ranking row (IUser) with a score.</summary>
		private JObject RankRow(long score, long updatedAt)
		{
			var u = User;
			return new JObject
			{
				["objectId"] = u["objectId"], ["nickname"] = u["nickname"], ["level"] = u["level"], ["nationCode"] = u["nationCode"],
				["profileCode"] = u["profileCode"], ["conditionMessage"] = u["conditionMessage"], ["favoriteCard"] = Card((long)st["favoriteCard"]).DeepClone(),
				["score"] = score, ["updatedAt"] = updatedAt,
			};
		}
	}
}

// Stand-in for the game's server: the parts several calls share (records, rankings, league,
// statistics, messages, schedules, purchases).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private static readonly string[] Diff = { "easy", "normal", "hard" };

		private static JObject Authentication(JObject a)
		{
			return new JObject { ["userObjectID"] = a["userObjectID"], ["provider"] = a["provider"], ["userID"] = a["userID"], ["localPassword"] = a["localPassword"] };
		}

		/// <summary>The client's own nickname rule (LoginControl: 2 to 12 characters, no spaces); -5001 otherwise.</summary>
		private static void ValidNickname(string nick)
		{
			if (nick == null || nick.Length < 2 || nick.Length > 12 || nick.Any(char.IsWhiteSpace)) throw new ApiError(-5001, "invalid nickname");
		}

		private JArray LevelUp(Call c, bool buy)
		{
			var u = User;
			int level = (int)u["level"];
			var row = Row("urd", level);
			if (!Table("urd").Any(r => (int)r["code"] == level + 1)) throw new ApiError(NotNow, "already at the top level");
			if (buy) Pay(Category((long)row["missionPaymentType"]), (int)row["missionPrice"]);
			var list = new JArray(GiveItem((long)row["item"], (int)row["rewardQuantity"], "advancement"));
			u["level"] = level + 1;
			u["canPromotion"] = false;
			foreach (JObject m in Arr("levelUpMission")) { m["count"] = 0; m["isComplete"] = false; }
			c.Push("userLevelUp", level + 1, (long)u["lastHeadphoneCharge"]);
			return list;
		}

		/// <summary>This month's check-ins as the client's AttendanceInfo reads them (a new month starts empty).</summary>
		private JObject AttendanceInfo()
		{
			string month = DateTime.UtcNow.ToString("yyyy-MM");
			var a = st["attendance"] as JObject;
			if (a == null || (string)a["month"] != month)
				st["attendance"] = a = new JObject { ["month"] = month, ["days"] = new JArray(), ["consecutiveCount"] = 0, ["replenishmentCount"] = 0 };
			var o = new JObject();
			for (int i = 1; i <= 31; i++) o["day" + i] = ((JArray)a["days"]).Any(x => (int)x == i);
			o["consecutiveCount"] = a["consecutiveCount"];
			o["replenishmentCount"] = a["replenishmentCount"];
			return o;
		}

		/// <summary>Equips a card in its album's slot for its artist; the card there before leaves the slot.</summary>
		private void Equip(JObject card)
		{
			var data = Row("cdd", (long)card["cardID"]);
			foreach (JObject other in Arr("cards"))
			{
				if (!(bool)other["isEquip"]) continue;
				var od = Row("cdd", (long)other["cardID"]);
				if ((int)od["albumID"] == (int)data["albumID"] && (int)od["artistID"] == (int)data["artistID"]) other["isEquip"] = false;
			}
			card["isEquip"] = true;
		}

		/// <summary>The seeded comeback attendance while it is open and has a reward left; else null.</summary>
		private JObject ComebackOpen()
		{
			var cb = st["comeback"] as JObject;
			if (cb == null || (long)cb["endAt"] < Now || Enumerable.Range(1, 7).All(i => (bool)cb["isTakeReward" + i])) return null;
			return cb;
		}

		private JObject Record(int music)
		{
			var r = Arr("records").Children<JObject>().FirstOrDefault(x => (int)x["musicID"] == music);
			if (r != null) return r;
			r = new JObject { ["musicID"] = music };
			foreach (var d in Diff) { r[d + "Highscore"] = 0; r[d + "ScoreGrade"] = null; }
			r["count"] = 0; r["isBuy"] = false; r["updatedAt"] = 0L;
			Arr("records").Add(r);
			return r;
		}

		/// <summary>Records a finished stage of the started session: best score, grade by the miss rate against the
		/// music's star limits (as IngameScene rates it), play count, statistics, the week's league scores and the music's reward.</summary>
		private JToken StageComplete(Call c)
		{
			if (sessionId == 0 || c.Long(0) != sessionId) throw new ApiError(NotFound, "no such stage session");
			int score = c.Int(1), miss = c.Int(2), good = c.Int(3), perfect = c.Int(4), sPerfect = c.Int(5), combo = c.Int(6);
			JArray.Parse(c.Str(7));
			sessionId = 0;
			var music = Row("msd", sessionMusic);
			var r = Record(sessionMusic);
			string d = Diff[sessionDiff];
			r[d + "Highscore"] = Math.Max((int)r[d + "Highscore"], score);
			int notes = miss + good + perfect + sPerfect;
			double failRate = miss == 0 ? 0 : miss * 100.0 / notes;
			int stars = (double)music["threeStarMaxMiss"] >= failRate ? 3 : (double)music["twoStarMaxMiss"] >= failRate ? 2 : (double)music["oneStarMaxMiss"] >= failRate ? 1 : 0;
			if (stars > 0 && (r[d + "ScoreGrade"].Type == JTokenType.Null || (int)r[d + "ScoreGrade"] < stars - 1)) r[d + "ScoreGrade"] = stars - 1;
			r["count"] = (int)r["count"] + 1;
			r["updatedAt"] = Now;
			var s = (JObject)st["stats"];
			s["plays"] = (int)s["plays"] + 1;
			if (miss == 0) s["fullCombo"] = (int)s["fullCombo"] + 1;
			if (miss == 1) s["oneMiss"] = (int)s["oneMiss"] + 1;
			s["superPerfect"] = (int)s["superPerfect"] + sPerfect;
			if (combo > (int)s["bestCombo"]) { s["bestCombo"] = combo; s["bestComboMusic"] = sessionMusic; }
			var week = (JObject)(st["leagueScores"] ?? (st["leagueScores"] = new JObject()));
			string key = sessionMusic.ToString();
			week[key] = Math.Max(week[key] == null ? 0 : (int)week[key], score);
			// The music row's item column names what a cleared stage gives.
			return music["item"] == null ? new JArray() : new JArray(GiveItem((long)music["item"], (int)music["rewardQuantity"], "stageComplete"));
		}

		/// <summary>The rows of one music and difficulty: the seeded other players and this player's best score,
		/// ordered by score, then later updatedAt, then larger objectId (the client's Ranking.Compare); rank from 0.</summary>
		private JObject MusicRanking(int music, int diff, int take)
		{
			Row("msd", music);
			var rows = new List<JObject>();
			foreach (JObject p in Arr("rankers"))
				foreach (JObject sc in ((JArray)p["scores"]).Children<JObject>().Where(x => (int)x["music"] == music && (int)x["difficult"] == diff))
				{
					var row = (JObject)p.DeepClone();
					row.Remove("scores");
					row["score"] = sc["score"]; row["updatedAt"] = sc["updatedAt"];
					rows.Add(row);
				}
			var mine = Arr("records").Children<JObject>().FirstOrDefault(x => (int)x["musicID"] == music);
			if (mine != null && (int)mine[Diff[diff] + "Highscore"] > 0) rows.Add(RankRow((int)mine[Diff[diff] + "Highscore"], (long)mine["updatedAt"]));
			var sorted = rows.OrderByDescending(x => (long)x["score"]).ThenByDescending(x => (long)x["updatedAt"]).ThenByDescending(x => (long)x["objectId"]).Take(take).ToList();
			for (int i = 0; i < sorted.Count; i++) sorted[i]["rank"] = i;
			return new JObject { ["rankingUserInfo"] = new JArray(sorted), ["endTime"] = LeagueEnd() };
		}

		private long LeagueEnd()
		{
			var lg = (JObject)st["league"];
			if ((long)lg["endAt"] == 0) lg["endAt"] = Now + 7L * 24 * 3600 * 1000;
			return (long)lg["endAt"];
		}

		/// <summary>This player's league row: the five best scores of the week.</summary>
		private JObject LeagueRow()
		{
			var week = (JObject)(st["leagueScores"] ?? new JObject());
			var best = week.Properties().OrderByDescending(p => (int)p.Value).Take(5).ToList();
			var row = RankRow(0, (long)User["lastLogin"]);
			row.Remove("score");
			for (int i = 0; i < 5; i++)
			{
				row["music" + (i + 1) + "ID"] = i < best.Count ? short.Parse(best[i].Name) : (short)0;
				row["score" + (i + 1)] = i < best.Count ? (int)best[i].Value : 0;
			}
			return row;
		}

		private static long Total(JToken r)
		{
			long t = 0;
			for (int i = 1; i <= 5; i++) t += (long)r["score" + i];
			return t;
		}

		/// <summary>The name card statistics (StatisticsType 0..8) of this player, or the best score of a seeded player.</summary>
		private JArray Statistics(long objectId)
		{
			long now = Now;
			if (objectId != (long)User["objectId"])
			{
				var p = Arr("rankers").Children<JObject>().FirstOrDefault(x => (long)x["objectId"] == objectId);
				if (p == null) throw new ApiError(-5002, "no such user");
				var top = ((JArray)p["scores"]).OrderByDescending(x => (int)x["score"]).FirstOrDefault();
				return new JArray(Stat(0, top == null ? 0 : (int)top["score"], top == null ? null : top["music"], top == null ? 0 : (long)top["updatedAt"]));
			}
			var recs = Arr("records").Children<JObject>().ToList();
			var best = recs.Select(r => new { r, s = Diff.Max(d => (int)r[d + "Highscore"]) }).OrderByDescending(x => x.s).FirstOrDefault();
			var most = recs.OrderByDescending(r => (int)r["count"]).FirstOrDefault();
			var card = Arr("cards").Children<JObject>().OrderByDescending(x => (int)x["level"]).FirstOrDefault();
			var s = (JObject)st["stats"];
			return new JArray(
				Stat(0, best == null ? 0 : best.s, best == null ? null : best.r["musicID"], best == null ? 0 : (long)best.r["updatedAt"]),
				Stat(1, most == null ? 0 : (int)most["count"], most == null ? null : most["musicID"], most == null ? 0 : (long)most["updatedAt"]),
				Stat(2, (int)s["bestCombo"], s["bestComboMusic"], now),
				Stat(3, card == null ? 0 : (int)card["level"], card == null ? null : card.DeepClone(), now),
				Stat(4, (int)s["plays"], null, now), Stat(5, (int)s["intensify"], null, now), Stat(6, (int)s["fullCombo"], null, now),
				Stat(7, (int)s["superPerfect"], null, now), Stat(8, (int)s["oneMiss"], null, now));
		}

		private static JObject Stat(int type, int count, JToken target, long updatedAt)
		{
			return new JObject { ["type"] = type, ["count"] = count, ["updatedAt"] = updatedAt, ["target"] = target == null ? JValue.CreateNull() : target.DeepClone() };
		}

		private JObject Message(long id)
		{
			var m = Arr("messages").Children<JObject>().FirstOrDefault(x => (long)x["objectID"] == id && (int)x["status"] != 2);
			if (m == null) throw new ApiError(NotFound, "no such message " + id);
			return m;
		}

		/// <summary>Moves a message's attachment into the player's state; the message is then taken (status 2).</summary>
		private JObject Take(JObject m, long selected)
		{
			if (m["provideItem"].Type == JTokenType.Null) throw new ApiError(NotNow, "no attachment");
			if ((long)m["expiredAt"] <= Now) throw new ApiError(NotNow, "message expired");
			int item = (int)m["provideItem"];
			if ((item == SelectCard) != (selected > 0)) throw new ApiError(BadParams, "a card is chosen only for a select-card attachment");
			m["status"] = 2;
			return Give(item, (int)m["quantity"], "postbox", selected);
		}

		private JObject Schedule(long progressId)
		{
			var s = Arr("schedules").Children<JObject>().FirstOrDefault(x => (long)x["progressId"] == progressId);
			if (s == null) throw new ApiError(-13001, "no such schedule " + progressId);
			return s;
		}

		private int Count(string key, long code)
		{
			var e = Arr(key).Children<JObject>().FirstOrDefault(x => (long)x["code"] == code);
			return e == null ? 0 : (int)(e["buyCount"] ?? e["count"]);
		}

		private void AddCount(string key, long code, string field = "buyCount")
		{
			var e = Arr(key).Children<JObject>().FirstOrDefault(x => (long)x["code"] == code);
			if (e == null) Arr(key).Add(e = new JObject { ["code"] = code, [field] = 0 });
			e[field] = (int)e[field] + 1;
		}

		/// <summary>A game-money buy: pays the row's price (in payCategory, or the row's paymentType when -1) and gives
		/// quantity + bonusQuantity of the row's item (its "item" column, a ProvidableItem code; else the store's goods).</summary>
		private JArray Buy(string table, int code, int payCategory, int goods, string countKey)
		{
			var row = Row(table, code);
			if (countKey != null && row["buyCount"] != null && (int)row["buyCount"] > 0 && Count(countKey, code) >= (int)row["buyCount"]) throw new ApiError(-6011, "sold out");
			Pay(payCategory >= 0 ? payCategory : Category((long)row["paymentType"]), (int)row["price"]);
			int quantity = (int)row["quantity"] + (int)row["bonusQuantity"];
			var p = row["item"] != null ? GiveItem((long)row["item"], quantity, "store") : Give(goods, quantity, "store");
			if (countKey != null) AddCount(countKey, code);
			return new JArray(p);
		}

		/// <summary>A real-money purchase's first step: notes the product and answers the purchase's id.</summary>
		private JToken BeginPurchase(string table, int code)
		{
			Row(table, code);
			long id = NextId();
			var ps = (JObject)(st["purchases"] ?? (st["purchases"] = new JObject()));
			ps[id.ToString()] = new JObject { ["table"] = table, ["code"] = code };
			return id;
		}

		/// <summary>The second step: for a begun purchase and a store receipt, gives the product once. The receipt
		/// cannot be checked with a store here (none can be had); an empty one is refused.</summary>
		private JToken CheckPurchase(long id, string receipt)
		{
			var ps = st["purchases"] as JObject;
			var p = ps == null ? null : ps[id.ToString()] as JObject;
			if (p == null) throw new ApiError(-6007, "no such purchase " + id);
			if (string.IsNullOrEmpty(receipt)) throw new ApiError(BadParams, "no receipt");
			ps.Remove(id.ToString());
			string table = (string)p["table"];
			int code = (int)p["code"];
			var row = Row(table, code);
			int quantity = (int)row["quantity"] + (int)row["bonusQuantity"];
			var list = new JArray(row["item"] != null ? GiveItem((long)row["item"], quantity, "store") : Give(PaidDiamond, quantity, "store"));
			var events = new JArray();
			if (table == "cos") AddCount("popupStoreBuyCount", code);
			else
				foreach (JObject e in Table("die").Children<JObject>().Where(e => (int)e["diamondStoreCode"] == code))
				{
					AddCount("purchaseEvent", (long)e["code"], "count");
					events.Add((short)(int)e["code"]);
				}
			return new JObject { ["recentProvidedList"] = list, ["effectedEvent"] = events };
		}
	}
}

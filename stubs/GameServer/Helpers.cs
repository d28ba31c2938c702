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

		/// <summary>Advancement to the next level: only while it is open (canPromotion), and for free only when the
		/// level-up missions are complete. The level then follows the exp as the client derives it.</summary>
		private JArray LevelUp(Call c, bool buy)
		{
			var u = User;
			var row = Row("urd", (int)u["level"]);
			if (!(bool)u["canPromotion"]) throw new ApiError(NotNow, "advancement is not open");
			if (!buy && Arr("levelUpMission").Any(m => !(bool)m["isComplete"])) throw new ApiError(NotNow, "a level-up mission is not complete");
			if (buy) Pay(Category((long)row["missionPaymentType"]), (int)row["missionPrice"]);
			u["canPromotion"] = false;
			u["level"] = (int)Level((int)u["exp"], false)["code"];
			foreach (JObject m in Arr("levelUpMission")) { m["count"] = 0; m["isComplete"] = false; }
			c.Push("userLevelUp", (int)u["level"], (long)u["lastHeadphoneCharge"]);
			return new JArray(GiveItem((long)row["item"], (int)row["rewardQuantity"], "advancement"));
		}

		/// <summary>The level row of an accrued exp, as the client finds it (UserLevelDataWrapper.GetDataWithAccrueExp):
		/// the first row in table order whose end (expAccrue + exp) is above the exp, or reaches it for the top row
		/// (exp 0) or while advancement is open.</summary>
		private JObject Level(int exp, bool canAdvancement)
		{
			return Table("urd").Children<JObject>().First(r =>
			{
				int end = (int)r["expAccrue"] + (int)r["exp"];
				return (int)r["exp"] == 0 || canAdvancement ? exp <= end : exp < end;
			});
		}

		/// <summary>Adds exp and answers how much was added. A level whose next level is of another star type needs
		/// advancement: the exp stops at its end, the player may advance and canUserLevelUp is pushed; at the top
		/// level (exp 0) it stops at its start. Crossing into a new level pushes userLevelUp.</summary>
		private int AddExp(int amount)
		{
			var u = User;
			if ((bool)u["canPromotion"]) return 0;
			int exp = (int)u["exp"], level = (int)u["level"], target = exp + amount;
			bool open = false;
			foreach (JObject r in Table("urd").Children<JObject>().Where(r => (int)r["code"] >= level).OrderBy(r => (int)r["code"]))
			{
				int end = (int)r["expAccrue"] + (int)r["exp"];
				if (target < end) break;
				var next = Table("urd").Children<JObject>().FirstOrDefault(n => (int)n["code"] == (int)r["code"] + 1);
				if (next != null && (int)next["starType"] == (int)r["starType"]) continue;
				open = next != null;
				target = end;
				break;
			}
			u["exp"] = target;
			u["level"] = (int)Level(target, open)["code"];
			if (open) { u["canPromotion"] = true; current.Push("canUserLevelUp"); }
			if ((int)u["level"] != level) current.Push("userLevelUp", (int)u["level"], (long)u["lastHeadphoneCharge"]);
			return target - exp;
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
		/// music's star limits (as IngameScene rates it), play count, statistics, the week's league scores, the
		/// missions', achievements' and schedules' progress, and the rewards: the music's item, the rhythm points and, for a
		/// cleared stage, 50 exp per difficulty step (easy 50, normal 100, hard 150).</summary>
		private JToken StageComplete(Call c)
		{
			if (sessionId == 0 || c.Long(0) != sessionId) throw new ApiError(NotFound, "no such stage session");
			int score = c.Int(1), miss = c.Int(2), good = c.Int(3), perfect = c.Int(4), sPerfect = c.Int(5), combo = c.Int(6);
			var hits = JArray.Parse(c.Str(7)).ToObject<List<int>>();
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

			// What the stage adds to a mission (a row of mid), as MissionControl.Record counts it: a clear (1 when every
			// condition holds), special notes hit (by artist), judgements (by the kinds listed) or the total score.
			int[] judged = { sPerfect, perfect, good, miss };
			Func<long, int> count = code =>
			{
				var m = Row("mid", code);
				var cond = string.IsNullOrEmpty((string)m["conditionScript"]) ? new JObject() : JObject.Parse((string)m["conditionScript"]);
				switch ((int)m["type"])
				{
					case 0:
						return cond.Properties().All(p => p.Name == "album" ? (int)p.Value == (int)music["albumCode"] : p.Name == "music" ? (int)p.Value == sessionMusic
							: p.Name == "star" ? (int)p.Value <= stars - 1 : p.Name == "level" && (int)p.Value == sessionDiff) ? 1 : 0;
					case 1: return hits.Select((n, i) => cond.Count == 0 ? n : cond.Properties().Any(p => p.Name == "artist" && (int)p.Value == i) ? n : 0).Sum();
					case 2: return cond.Properties().Where(p => p.Name == "judgment" && (int)p.Value >= 0 && (int)p.Value < 4).Sum(p => judged[(int)p.Value]);
					case 15: return score;
					default: return 0;
				}
			};
			// The level-up missions count while advancement is open (the client has their list only then).
			var level = Row("urd", (int)User["level"]);
			if ((bool)User["canPromotion"])
				foreach (JObject m in Arr("levelUpMission").Children<JObject>().Where(m => !(bool)m["isComplete"]))
				{
					int slot = (int)m["num"] + 1, n = count((long)level["mission" + slot]);
					long target = (long)level["missionValue" + slot];
					if (n > 0) { m["count"] = Math.Min(target, (long)m["count"] + n); m["isComplete"] = (long)m["count"] >= target; }
				}
			foreach (JObject a in Arr("achievements").Children<JObject>().Where(a => !(bool)a["isComplete"]))
			{
				var row = Row("amd", (long)a["achievementCode"]);
				int n = count((long)row["conditionCode"]);
				if (n > 0) a["value"] = (bool)a["isLast"] && (long)a["value"] >= (long)row["value"] ? (long)row["value"] : (long)a["value"] + n;
			}
			// Schedules in progress move as the client's Schedule.IncreaseValue does: clamped at the row's value, which
			// makes them ready for their reward.
			foreach (JObject sc in Arr("schedules").Children<JObject>().Where(x => (int)x["status"] == 1))
			{
				var row = Row("sdd", (long)sc["code"]);
				int n = count((long)row["conditionCode"]);
				if (n > 0) { sc["progress"] = Math.Min((int)row["value"], (int)sc["progress"] + n); if ((int)sc["progress"] >= (int)row["value"]) sc["status"] = 2; }
			}

			// The music row's item column names what a cleared stage gives.
			var list = music["item"] == null ? new JArray() : new JArray(GiveItem((long)music["item"], (int)music["rewardQuantity"], "stageComplete"));
			list.Add(Give(FreeRhythmPoint, RhythmPoints(score, good, perfect, sPerfect), "stageComplete"));
			if (stars > 0) list.Add(Give(Exp, 50 * (sessionDiff + 1), "stageComplete"));
			return list;
		}

		/// <summary>The rhythm points of a stage as the client's result computes them (IngameScene: GameMoney from
		/// GameControl's RPBonus* values, the difficulty and the judgement that dominates).</summary>
		private int RhythmPoints(int score, int good, int perfect, int sPerfect)
		{
			float judgement = perfect > sPerfect ? (good > perfect ? 0.5f : 1f) : good > sPerfect ? 0.5f : 2f;
			float x = (float)score / 9000f + 275 + new[] { 30, 75, 150 }[sessionDiff] * judgement;
			return (int)Math.Round(x + x) - (int)Math.Ceiling(x);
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

		/// <summary>The name card statistics (StatisticsType 0..8) of this player, or the best score of a seeded player
		/// (a ranker's best score, or a league rival's best score of the week).</summary>
		private JArray Statistics(long objectId)
		{
			long now = Now;
			if (objectId != (long)User["objectId"])
			{
				var p = Arr("rankers").Children<JObject>().FirstOrDefault(x => (long)x["objectId"] == objectId);
				var rival = ((JArray)st["league"]["ranking"]).Children<JObject>().FirstOrDefault(x => (long)x["objectId"] == objectId);
				if (p == null && rival == null) throw new ApiError(-5002, "no such user");
				var scores = p != null ? p["scores"].Children<JObject>()
					: Enumerable.Range(1, 5).Select(i => new JObject { ["score"] = rival["score" + i], ["music"] = rival["music" + i + "ID"], ["updatedAt"] = rival["updatedAt"] });
				var top = scores.OrderByDescending(x => (int)x["score"]).FirstOrDefault();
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
		private JObject Take(JObject m)
		{
			if (m["provideItem"].Type == JTokenType.Null) throw new ApiError(NotNow, "no attachment");
			if ((long)m["expiredAt"] <= Now) throw new ApiError(NotNow, "message expired");
			int item = (int)m["provideItem"];
			if (item == SelectCard) throw new ApiError(BadParams, "a select-card attachment is not taken without a card");
			m["status"] = 2;
			return Give(item, (int)m["quantity"], "postbox");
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
			return e == null ? 0 : (int)e["buyCount"];
		}

		private void AddCount(string key, long code)
		{
			var e = Arr(key).Children<JObject>().FirstOrDefault(x => (long)x["code"] == code);
			if (e == null) Arr(key).Add(e = new JObject { ["code"] = code, ["buyCount"] = 0 });
			e["buyCount"] = (int)e["buyCount"] + 1;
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

		/// <summary>The second step. No store can verify a receipt here, so the receipt of a begun purchase is refused
		/// with -6019, which the client reads as an invalid purchase (StoreControl.IAP_ParseCheckCode), and nothing is given.</summary>
		private JToken CheckPurchase(long id)
		{
			var ps = st["purchases"] as JObject;
			if (ps == null || ps[id.ToString()] == null) throw new ApiError(-6007, "no such purchase " + id);
			throw new ApiError(-6019, "the receipt cannot be verified");
		}
	}
}

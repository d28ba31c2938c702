// Stand-in for the game's server: the API calls that the game makes through src/Network/Command, each answering the
// result shape its command parses and applying the plain effect its name says to the state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		private static readonly HashSet<string> openCalls = new HashSet<string>
		{
			"Platform.getTimestamp", "Platform.getClientIP", "Account.createAuthentication", "Account.createAccount", "Account.login", "Account.findUser",
		};

		private Dictionary<string, Func<Call, JToken>> calls;

		private static JArray List(IEnumerable<JToken> items) { return new JArray(items); }

		private Dictionary<string, Func<Call, JToken>> Calls()
		{
			var d = new Dictionary<string, Func<Call, JToken>>();

			// ---- Platform ----
			d["Platform.getTimestamp"] = c => Now;
			d["Platform.getClientIP"] = c => c.RemoteIp;

			// ---- Account ----
			d["Account.createAuthentication"] = c =>
			{
				var auth = new JObject
				{
					["userObjectID"] = NextId(), ["provider"] = 0, ["userID"] = Guid.NewGuid().ToString("N"), ["localPassword"] = Guid.NewGuid().ToString("N"),
				};
				st["pendingAuth"] = auth;
				return auth;
			};
			d["Account.createAccount"] = c =>
			{
				int provider = c.Int(0); string userId = c.Str(1), password = c.Str(2), nickname = c.Str(3);
				var auth = st["pendingAuth"] as JObject;
				if (auth == null || (int)auth["provider"] != provider || (string)auth["userID"] != userId || (string)auth["localPassword"] != password)
					throw new ApiError(-3001, "no such authentication");
				ValidNickname(nickname);
				long next = (long)st["nextObjectID"];
				st = (JObject)seed.DeepClone();                  // a new account starts from the seed
				st["nextObjectID"] = Math.Max(next, (long)st["nextObjectID"]);
				st["account"] = new JObject
				{
					["userObjectID"] = auth["userObjectID"], ["provider"] = provider, ["userID"] = userId, ["localPassword"] = password,
					["authObjectID"] = NextId(), ["sns"] = -1, ["snsKey"] = null,
				};
				var u = User;
				u["objectId"] = auth["userObjectID"];
				u["nickname"] = nickname;
				u["language"] = c.Int(4);
				u["device"] = c.Int(5);
				u["createdAt"] = Now;
				u["lastHeadphoneCharge"] = Now;
				foreach (JObject card in Arr("cards")) card["objectID"] = NextId();
				st["favoriteCard"] = Arr("cards")[0]["objectID"];
				token = null;
				return null;
			};
			d["Account.login"] = c =>
			{
				var a = st["account"] as JObject;
				if (a == null || (int)a["provider"] != c.Int(0) || (string)a["userID"] != c.Str(1) || (string)a["localPassword"] != c.Str(2))
					throw new ApiError(-3001, "no such account");
				token = Guid.NewGuid().ToString("N");
				User["device"] = c.Int(3);
				User["lastLogin"] = Now;
				Recharge();
				c.Push("refreshAccessToken", token);
				if (ComebackOpen() != null) c.Push("comebackAttendanceAvailable");
				return new JObject
				{
					["user"] = Player(), ["nickname"] = User["nickname"], ["createdAt"] = User["createdAt"], ["sns"] = a["sns"], ["authObjectID"] = a["authObjectID"],
				};
			};
			d["Account.connectSNS"] = c => { st["account"]["sns"] = c.Int(0); st["account"]["snsKey"] = c.Str(1); return null; };
			d["Account.disconnectSNS"] = c => { st["account"]["sns"] = -1; st["account"]["snsKey"] = null; return null; };
			d["Account.findUser"] = c =>
			{
				var a = st["account"] as JObject;
				if (a == null || (int)a["sns"] != c.Int(0) || (string)a["snsKey"] != c.Str(1)) throw new ApiError(-5104, "no account linked to that SNS key");
				return Authentication(a);
			};
			d["Account.changeProfileImage"] = c => { User["profileCode"] = c.Long(0); User["nationCode"] = c.Int(1); return null; };
			d["Account.buyProfileImage"] = c =>
			{
				long code = c.Long(0);
				var row = Row("prd", code);
				if (Arr("buyProfiles").Any(x => (long)x == code)) throw new ApiError(-5101, "already bought");
				if (!(bool)row["sell"]) throw new ApiError(-5102, "not for sale");
				if (row["paymentType"].Type != JTokenType.Null) Pay(Category((long)row["paymentType"]), (int)row["price"]);
				Arr("buyProfiles").Add(code);
				return null;
			};
			d["Account.getBuyProfileImage"] = c => Arr("buyProfiles").DeepClone();
			d["Account.changeConditionMessage"] = c => { User["conditionMessage"] = c.Str(0); return null; };
			d["Account.getLevelUpMission"] = c => Arr("levelUpMission").DeepClone();
			d["Account.levelUp"] = c => LevelUp(c, false);
			d["Account.levelUpBuy"] = c => LevelUp(c, true);
			d["Account.changeLanguage"] = c => { User["language"] = c.Int(2); return null; };
			d["Account.isValidNickname"] = c => { ValidNickname(c.Str(0)); return null; };
			d["Account.changeNickname"] = c =>
			{
				string nick = c.Str(0);
				ValidNickname(nick);
				// The client spends a nickname changer, else 50 diamonds (UserControl.ChangeNickname).
				if ((int)User["nicknameChanger"] > 0) User["nicknameChanger"] = (int)User["nicknameChanger"] - 1;
				else Pay(PaidDiamond, 50);
				User["nickname"] = nick;
				return null;
			};

			// ---- Attendance ----
			d["Attendance.getAttendanceInfo"] = c => AttendanceInfo();
			d["Attendance.checkAttendance"] = c =>
			{
				var now = DateTime.UtcNow;
				AttendanceInfo();
				var a = (JObject)st["attendance"];
				var days = (JArray)a["days"];
				if (days.Any(x => (int)x == now.Day)) throw new ApiError(-12009, "already checked today");   // the code AttendancePresenter.TakeReward reads
				days.Add(now.Day);
				int count = (int)a["consecutiveCount"] + 1;
				a["consecutiveCount"] = count;
				var list = new JArray();
				var day = Table("add").Children<JObject>().FirstOrDefault(r => (int)r["years"] == now.Year && (int)r["months"] == now.Month && (int)r["days"] == now.Day);
				if (day != null)
					for (int i = 1; i <= 5; i++)
						if (day["item" + i] != null && day["item" + i].Type != JTokenType.Null)
							list.Add(GiveItem((long)day["item" + i], (int)day["quantity" + i], "attendance"));
				foreach (JObject r in Table("acd").Children<JObject>().Where(r => (int)r["year"] == now.Year && (int)r["months"] == now.Month && (int)r["consecutive"] == count))
					list.Add(GiveItem((long)r["item"], (int)r["quantity"], "attendanceConsecutiveReward"));
				return list;
			};
			d["Attendance.comebackAttendanceGetAndTake"] = c =>
			{
				// The status of an open comeback attendance, and today's reward taken (once a day, days in order).
				var cb = ComebackOpen();
				var list = new JArray();
				if (cb != null && (string)cb["lastTakeDay"] != DateTime.UtcNow.ToString("yyyy-MM-dd"))
				{
					int day = Enumerable.Range(1, 7).First(i => !(bool)cb["isTakeReward" + i]);
					var row = Row("cad", (long)cb["comebackAttendanceID"]);
					cb["isTakeReward" + day] = true;
					cb["lastTakeDay"] = DateTime.UtcNow.ToString("yyyy-MM-dd");
					list.Add(GiveItem((long)row["item" + day], (int)row["quantity" + day], "comebackAttendance"));
				}
				JToken status = cb == null ? (JToken)JValue.CreateNull() : cb.DeepClone();
				if (cb != null) ((JObject)status).Remove("lastTakeDay");
				return new JObject { ["comebackStatus"] = status, ["recentProvidedList"] = list };
			};

			// ---- CardBook ----
			d["CardBook.getList"] = c =>
			{
				if (c.Long(0) != (long)User["objectId"]) throw new ApiError(-5002, "no such user");
				return st["cardBook"].DeepClone();
			};
			d["CardBook.regist"] = c =>
			{
				var book = (JObject)st["cardBook"];
				foreach (long id in c.Ids(0))
				{
					var card = Card(id);
					var have = (JArray)book["card"];
					if (have.Any(x => (long)x["cardID"] == (long)card["cardID"] && (int)x["grade"] == (int)card["grade"])) continue;
					have.Add(new JObject { ["cardID"] = card["cardID"], ["grade"] = card["grade"] });
					// The album point grows by the grade's AP for the card's type, as the client counts it (CardBookArtist.AddSlot:
					// a Sign card reads prizmAP and a Prism card signAP, as InventoryScene and CardBookScene pair them).
					var grade = Row("cgd", (int)card["grade"]);
					int type = (int)Row("cdd", (long)card["cardID"])["type"];
					book["albumPoint"] = (int)book["albumPoint"] + (int)grade[type == 1 ? "prizmAP" : type == 2 ? "signAP" : "normalAP"];
				}
				return null;
			};
			d["CardBook.getReward"] = c =>
			{
				var book = (JObject)st["cardBook"];
				int code = c.Int(0);
				if (code != (int)book["rewardCode"]) throw new ApiError(NotNow, "not the next reward");
				var row = Row("cbr", code);
				if ((int)book["albumPoint"] < (long)row["heartValue"]) throw new ApiError(NotNow, "not enough album points");
				book["rewardCode"] = code + 1;
				return new JArray(GiveItem((long)row["item"], (int)row["rewardQuantity"], "cardBook"));
			};

			// ---- CardInventory ----
			d["CardInventory.getCardList"] = c => Arr("cards").DeepClone();
			d["CardInventory.equip"] = c => { Equip(Card(c.Long(0))); return null; };
			d["CardInventory.multiEquip"] = c => { foreach (long id in c.Ids(0)) Equip(Card(id)); return null; };
			d["CardInventory.unequip"] = c => { Card(c.Long(0))["isEquip"] = false; return null; };
			d["CardInventory.lock"] = c => { Card(c.Long(0))["isLock"] = true; return null; };
			d["CardInventory.unLock"] = c => { Card(c.Long(0))["isLock"] = false; return null; };
			d["CardInventory.setMainCard"] = c => { st["favoriteCard"] = (long)Card(c.Long(0))["objectID"]; return null; };
			d["CardInventory.sell"] = c =>
			{
				var cards = c.Ids(0).Select(Card).ToList();
				if (cards.Any(x => (long)x["objectID"] == (long)st["favoriteCard"] || (bool)x["isLock"])) throw new ApiError(-7016, "favourite or locked card");
				int price = 0;
				foreach (var card in cards) { price += (int)Balance((int)card["grade"], (int)card["exp"])["sellPrice"]; card.Remove(); }
				User["freeRhythmPoint"] = (int)User["freeRhythmPoint"] + price;   // the client adds ΣsellPrice (InventoryControl.Sell)
				return null;
			};
			d["CardInventory.intensify"] = c =>
			{
				var card = Card(c.Long(0));
				var ids = c.Ids(1);
				var materials = ids.Select(Card).ToList();
				if (ids.Contains(c.Long(0)) || materials.Any(m => (long)m["objectID"] == (long)st["favoriteCard"] || (bool)m["isLock"])) throw new ApiError(-7016, "card not usable as material");
				var target = Row("cdd", (long)card["cardID"]);
				int exp = 0, price = 0;
				foreach (var m in materials)
				{
					var b = Balance((int)m["grade"], (int)m["exp"]);
					var md = Row("cdd", (long)m["cardID"]);
					int e = (int)b["materialExp"];
					// The client's material bonus: +10% for the same theme and artist (InventoryControl.MaterialBonus).
					if ((int)md["theme"] == (int)target["theme"] && (int)md["artistID"] == (int)target["artistID"]) e += e / 10;
					exp += e;
					price += (int)b["materialPrice"];
				}
				Pay(PaidRhythmPoint, price);
				foreach (var m in materials) m.Remove();
				card["exp"] = (int)card["exp"] + exp;
				Settle(card);
				st["stats"]["intensify"] = (int)st["stats"]["intensify"] + 1;
				return new JObject { ["intensifyResult"] = new JArray(materials.Select(m => (JToken)0)), ["card"] = card.DeepClone() };
			};
			d["CardInventory.upgrade"] = c =>
			{
				var card = Card(c.Long(0));
				var m = Card(c.Long(1));
				JObject cd = Row("cdd", (long)card["cardID"]), md = Row("cdd", (long)m["cardID"]);
				// The client's codes: -7008 not the same grade, -7009 not the same artist.
				if (m == card) throw new ApiError(NotNow, "a card is not its own material");
				if ((int)m["grade"] != (int)card["grade"]) throw new ApiError(-7008, "not the same grade");
				if ((int)md["artistID"] != (int)cd["artistID"]) throw new ApiError(-7009, "not the same artist");
				int grade = (int)card["grade"];
				if (grade >= 4) throw new ApiError(NotNow, "no higher grade");
				Pay(PaidRhythmPoint, (int)Row("cgd", grade)["upgradePrice"]);
				m.Remove();
				var b = Table("cbd").Children<JObject>().First(r => (int)r["grade"] == grade + 1 && (int)r["level"] == 1);
				card["grade"] = grade + 1;
				card["exp"] = (int)b["cardAccrueExp"];
				Settle(card);
				return new JObject { ["intensifyResult"] = new JArray(0), ["card"] = card.DeepClone() };
			};

			// ---- Game ----
			d["Game.getStageStatus"] = c => new JObject { ["musicList"] = Arr("records").DeepClone() };
			d["Game.stageStart"] = c =>
			{
				short music = (short)c.Int(0), diff = (short)c.Int(1);
				var row = Row("msd", music);
				Recharge();
				// The client spends headphones once the tutorial is complete (IngameLoadingScene: TutorialControl.IsCompleted).
				if ((int)User["tutorialStep"] >= 2) Pay(PaidHeadphone, (int)row[new[] { "easyHeadphone", "normalHeadphone", "hardHeadphone" }[diff]]);
				sessionId = NextId(); sessionMusic = music; sessionDiff = diff;
				return new JObject { ["sessionID"] = sessionId };
			};
			d["Game.stageComplete"] = c => StageComplete(c);
			d["Game.tutorialStepComplete"] = c =>
			{
				// The step is recorded; a step reached for the first time gives its rewards (seed "tutorialRewards": step -> [{item, quantity}]).
				int step = c.Int(0);
				var list = new JArray();
				if (step > (int)User["tutorialStep"])
					foreach (JObject r in (st["tutorialRewards"]?[step.ToString()] as JArray ?? new JArray()).Children<JObject>())
						list.Add(GiveItem((long)r["item"], (int)r["quantity"], "tutorial"));
				User["tutorialStep"] = step;
				return list;
			};
			d["Game.getRankTopHundred"] = c => MusicRanking(c.Int(0), c.Int(1), 100);
			d["Game.getRankTopNMe"] = c =>
			{
				var all = (JArray)MusicRanking(c.Int(0), c.Int(1), int.MaxValue)["rankingUserInfo"];
				// [the first, this player]: null where there is none (the client shows dashes then).
				var me = all.FirstOrDefault(r => (long)r["objectId"] == (long)User["objectId"]);
				return new JObject { ["rankingUserInfo"] = new JArray(all.FirstOrDefault() ?? JValue.CreateNull(), me ?? JValue.CreateNull()) };
			};
			d["Game.getRankOfHonor"] = c =>
			{
				int diff = c.Int(0);
				var list = new JArray();
				foreach (JObject m in Table("msd"))
				{
					var top = ((JArray)MusicRanking((int)m["code"], diff, 1)["rankingUserInfo"]).FirstOrDefault();
					list.Add(new JObject { ["music"] = m["code"], ["user"] = top == null ? JValue.CreateNull() : top.DeepClone() });
				}
				return new JObject { ["hallOfFameInfo"] = list, ["endTime"] = LeagueEnd() };
			};
			d["Game.unlockStage"] = c =>
			{
				short music = (short)c.Int(0);
				Row("msd", music);
				// The client spends an unlock ticket, else 20 diamonds (MusicUnlockPresenter).
				if ((int)User["unlockTicket"] > 0) User["unlockTicket"] = (int)User["unlockTicket"] - 1;
				else Pay(PaidDiamond, 20);
				Record(music)["isBuy"] = true;
				return null;
			};

			// ---- LeagueWeekly ----
			d["LeagueWeekly.getRank"] = c =>
			{
				var lg = (JObject)st["league"];
				var rows = List(((JArray)lg["ranking"]).Select(r => r.DeepClone()));
				rows.Add(LeagueRow());
				return new JObject { ["leagueClass"] = lg["leagueClass"], ["endAt"] = LeagueEnd(), ["ranking"] = rows };
			};
			d["LeagueWeekly.getReward"] = c =>
			{
				var lg = (JObject)st["league"];
				if (LeagueEnd() > Now) throw new ApiError(-11001, "the league week has not ended");
				var rows = List(((JArray)lg["ranking"]).Select(r => r.DeepClone()));
				rows.Add(LeagueRow());
				var ranked = rows.OrderByDescending(r => Total(r)).ThenByDescending(r => (long)r["updatedAt"]).ToList();
				int rank = ranked.FindIndex(r => (long)r["objectId"] == (long)User["objectId"]);
				int cls = (int)lg["leagueClass"];
				var info = Row("lwi", cls);
				int update = rank < (int)info["promote"] ? Math.Min(cls + 1, 14) : rank >= 20 - (int)info["degrade"] ? Math.Max(cls - 1, 0) : cls;
				var reward = new JArray();
				var rr = Table("lwr").Children<JObject>().FirstOrDefault(r => (int)r["leagueClass"] == cls && (int)r["grade"] == rank);
				if (rr != null)   // its item column: JSON [{p: ProvidableItem code, q: quantity, b: enabled}]
					foreach (JObject it in JArray.Parse((string)rr["item"]).Children<JObject>().Where(x => (bool)x["b"]))
						reward.Add(GiveItem((long)it["p"], (int)it["q"], "leagueWeekly"));
				var result = new JObject
				{
					["leagueClass"] = cls, ["updateClass"] = update, ["reward"] = reward,
					["ranking"] = List(ranked.Select(r => { var o = (JObject)r.DeepClone(); o["totalScore"] = Total(r); return o; })),
				};
				lg["leagueClass"] = update;                              // a new week starts
				lg["endAt"] = Now + 7L * 24 * 3600 * 1000;
				st["leagueScores"] = new JObject();
				return result;
			};

			// ---- MyRoom ----
			d["MyRoom.getStatistics"] = c => Statistics(c.Long(0));
			d["MyRoom.getAchievements"] = c => Arr("achievements").DeepClone();
			d["MyRoom.rewardAchievement"] = c =>
			{
				long code = c.Long(0);
				var a = Arr("achievements").Children<JObject>().FirstOrDefault(x => (long)x["achievementCode"] == code);
				if (a == null || (bool)a["isComplete"]) throw new ApiError(-14002, "no open achievement " + code);
				var row = Row("amd", code);
				if ((long)a["value"] < (long)row["value"]) throw new ApiError(-14002, "achievement " + code + " below its target");
				var reward = new JArray(GiveItem((long)row["item"], (int)row["rewardQuantity"], "achievement"));
				// The chain goes on at the linked achievement; the last one stays complete.
				long link = (long)row["achievementLink"];
				if (link > 0 && link != code && Table("amd").Any(r => (long)r["code"] == link)) { a["achievementCode"] = link; a["isLast"] = !Table("amd").Any(r => (long)r["code"] == (long)Row("amd", link)["achievementLink"] && (long)r["code"] != link); }
				else a["isComplete"] = true;
				var result = (JObject)a.DeepClone();
				result["reward"] = reward;
				return result;
			};

			// ---- PostBox ----
			d["PostBox.pullNoticeMessage"] = c =>
			{
				foreach (JObject n in Arr("postNotices").ToList()) { n["objectID"] = NextId(); Arr("messages").Add(n); n.Remove(); }
				return null;
			};
			d["PostBox.getMessageList"] = c => List(Arr("messages").Where(m => (int)m["status"] != 2).Select(m => m.DeepClone()));
			d["PostBox.takeAttachment"] = c => new JArray(Take(Message(c.Long(0))));
			d["PostBox.takeAttachmentAll"] = c =>
				List(Arr("messages").Children<JObject>().Where(m => (int)m["status"] != 2 && m["provideItem"].Type != JTokenType.Null && (long)m["expiredAt"] > Now && (int)m["provideItem"] != SelectCard).ToList().Select(Take));
			d["PostBox.delete"] = c => { Message(c.Long(0)).Remove(); return null; };

			// ---- Promotion ----
			d["Promotion.getNoticePopupData"] = c => Arr("notices").DeepClone();
			d["Promotion.getNewsData"] = c => Arr("news").DeepClone();

			// ---- Schedule ----
			d["Schedule.getScheduleData"] = c => Arr("schedules").DeepClone();
			d["Schedule.getScheduleReward"] = c =>
			{
				var s = Schedule(c.Long(0));
				if ((int)s["status"] != 2) throw new ApiError(NotNow, "schedule not reached or already rewarded");
				var row = Row("sdd", (long)s["code"]);
				s["status"] = 3;
				var list = new JArray(GiveItem((long)row["item"], (int)row["rewardQuantity"], "schedule"));
				if ((int)row["exp"] > 0) list.Add(Give(Exp, (int)row["exp"], "schedule"));
				return list;
			};
			d["Schedule.addScheduleOpen"] = c =>
			{
				var s = Schedule(c.Long(0));
				if ((int)s["status"] != 0) throw new ApiError(NotNow, "schedule already open");
				Pay(PaidDiamond, 10);                                    // the client's price (ScheduleControl.AddSchedule)
				s["status"] = 1;
				return Arr("schedules").DeepClone();
			};

			// ---- Store ----
			d["Store.getBuyCount"] = c => Arr("buyCount").DeepClone();
			d["Store.getPopupStoreBuyCount"] = c => Arr("popupStoreBuyCount").DeepClone();
			d["Store.getPurchaseEvent"] = c => Arr("purchaseEvent").DeepClone();
			d["Store.buyRecommendItem"] = c => Buy("rcs", c.Int(0), -1, 0, "buyCount");
			d["Store.buyCardPack"] = c => Buy("cds", c.Int(0), -1, 14, null);
			d["Store.buyRubyStore"] = c => Buy("rus", c.Int(0), PaidRuby, 29, null);
			d["Store.buyHeadphone"] = c => Buy("hps", c.Int(0), PaidDiamond, PaidHeadphone, null);
			d["Store.buyRhythmPoint"] = c => Buy("rps", c.Int(0), PaidDiamond, PaidRhythmPoint, null);
			d["Store.buyInvenExpand"] = c =>
			{
				int count = (int)User["cardInvenExpandCount"];
				var row = Table("ces").Children<JObject>().FirstOrDefault(r => (int)r["currentExpandCount"] == count);
				if (row == null) throw new ApiError(NotNow, "no more expansion");
				Pay(PaidDiamond, (int)row["price"]);                     // the client pays in diamonds (StoreControl.BuyCardInvenExpand)
				int add = (int)row["quantity"] + (int)row["bonusQuantity"];
				User["cardInvenExpandCount"] = count + add;
				User["maxCardInvenCount"] = (int)User["maxCardInvenCount"] + add;
				return null;
			};
			d["Store.buyDiamondBegin"] = c => BeginPurchase("dis", c.Int(0));
			d["Store.buyDiamondCheck"] = c => CheckPurchase(c.Long(0));
			d["Store.buyPopupStoreBegin"] = c => BeginPurchase("cos", c.Int(0));
			d["Store.buyPopupStoreCheck"] = c => CheckPurchase(c.Long(0));
			d["Store.isAvailablePopupStore"] = c =>
			{
				var o = new JObject();
				foreach (long code in c.Ids(0))
				{
					var row = Table("cos").Children<JObject>().FirstOrDefault(r => (long)r["code"] == code);
					o[code.ToString()] = row != null && (!(bool)row["isLimited"] || Count("popupStoreBuyCount", code) < (int)row["limitedCount"]);
				}
				return o;
			};
			return d;
		}
	}
}

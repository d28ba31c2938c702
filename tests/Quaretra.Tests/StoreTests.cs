/*
 * Checks store purchases against the test server: a card pack bought with diamonds, purchases for
 * money, and a profile bought with diamonds. Sent counts a call name in the server's CallLog,
 * which shows whether the client sent a request at all. Results are awaited by pumping frames
 * until a callback sets a nonzero code or a result.
 */
using System.Collections.Generic;
using System.Linq;
using Quaretra.Network.Model.Entity;
using Xunit;

namespace Quaretra.Tests
{
	public class StoreTests
	{
		static int Sent(TestServer s, string call) { return s.Server.CallLog.Count(x => x == call); }

		[Fact]
		public void CardPackPaidInDiamondsGivesTheServersCardsAndTooFewDiamondsSendNothing()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var pack = CardStoreDataWrapper.GetData(2);   // 30 diamonds
				Assert.Equal(ItemCategory.PaidDiamond, pack.PaymentType);
				int diamonds = UserControl.Diamond, inventory = InventoryControl.CardMap.Count, book = CardBookControl.CardBook.GetCardCount();

				int code = 0;
				List<RecentProvide> list = null;
				// The callback sets both the code and the list; a code of 0 means no answer yet.
				StoreControl.BuyCardPack(pack, (c, l) => { code = c; list = l; });
				Assert.True(TestServer.Pump(() => code != 0), "buy");
				Assert.Equal(1000, code);
				var cards = list.SelectMany(p => p.ToCard()).ToList();
				Assert.NotEmpty(cards);
				Assert.Equal(diamonds - pack.Price, UserControl.Diamond);
				// One card book registration follows the pack, and the book's count grows by the
				// number of cards received.
				Assert.Equal(1, Sent(s, "CardBook.regist"));
				Assert.Equal(book + cards.Count, CardBookControl.CardBook.GetCardCount());
				Assert.All(cards, e => Assert.True(CardBookControl.CardBook.IsContains(new Card(e))));
				// What the store scene does with the result (DoBuyResult): the cards go into the inventory.
				ViewControl.PlayPurchaseDonePopup(list, null);
				Assert.Equal(inventory + cards.Count, InventoryControl.CardMap.Count);
				Assert.All(cards, e => Assert.True(InventoryControl.CardMap.ContainsKey(e.objectId)));

				// This leaves exactly pack.Price - 1 diamonds: with 100 diamonds and a price of
				// 30, 100 - 30 + 1 = 71 are taken, leaving 29.
				UserControl.DecreaseDiamond(UserControl.Diamond - pack.Price + 1);
				code = 0;
				StoreControl.BuyCardPack(pack, (c, l) => { code = c; list = l; });
				// The refusal comes at once, without pumping: code -6001 and no list.
				Assert.Equal(-6001, code);
				Assert.Null(list);
				// Twenty frames give any request time to reach the server; the log still shows the
				// first purchase's buyCardPack only, and the diamonds are untouched.
				TestServer.Pump(() => false, 20);
				Assert.Equal(1, Sent(s, "Store.buyCardPack"));
				Assert.Equal(pack.Price - 1, UserControl.Diamond);
			}
		}

		[Fact]
		public void PurchasesForMoneyEndUnpaidAndCreditNothing()
		{
			using (var s = new TestServer())
			{
				s.Login();
				int diamonds = UserControl.Diamond, inventory = InventoryControl.CardMap.Count;
				var results = new List<StoreControl.IAP_RESULT>();
				var provided = new List<RecentProvide>();
				// Collects each result and whatever list it provides, so an unpaid purchase shows
				// as an empty provided list.
				StoreControl.OnPurchaseResultCallback done = (r, code, list, events, id, detail, data, signature) => { results.Add(r); provided.AddRange(list); };

				StoreControl.BuyDiamond(DiamondStoreDataWrapper.GetData(1), done);
				Assert.True(TestServer.Pump(() => results.Count == 1), "diamond purchase");
				StoreControl.BuySpecial(ConditionStoreDataWrapper.GetData(1), done);
				Assert.True(TestServer.Pump(() => results.Count == 2), "condition store purchase");

				Assert.Equal(1, Sent(s, "Store.buyDiamondBegin"));
				Assert.Equal(1, Sent(s, "Store.buyPopupStoreBegin"));
				// Both purchases end with IapUnavailableExcept after their Begin call, and no
				// Check call follows, so nothing is credited.
				Assert.All(results, r => Assert.Equal(StoreControl.IAP_RESULT.IapUnavailableExcept, r));
				Assert.Equal(0, Sent(s, "Store.buyDiamondCheck") + Sent(s, "Store.buyPopupStoreCheck"));
				Assert.Empty(provided);
				Assert.Equal(diamonds, UserControl.Diamond);
				Assert.Equal(inventory, InventoryControl.CardMap.Count);
			}
		}

		[Fact]
		public void BuyingAProfileAddsItToThePlayersProfiles()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var profile = ProfileDataWrapper.GetData(7);   // 100 diamonds
				Assert.False(UserControl.IsPurchasedProfile(7));
				int diamonds = UserControl.Diamond;

				int code = 0;
				UserControl.BuyProfile(profile, c => code = c);
				Assert.True(TestServer.Pump(() => code != 0), "buy");
				Assert.Equal(1000, code);
				// The price is taken from the client's diamonds at once; ownership is checked only
				// after the server's list is fetched.
				Assert.Equal(diamonds - profile.Price, UserControl.Diamond);
				code = 0;
				UserControl.GetBuyProfile(c => code = c);   // the server's list replaces the client's
				Assert.True(TestServer.Pump(() => code != 0), "list");
				Assert.True(UserControl.IsPurchasedProfile(7));
			}
		}
	}
}

/*
 * Drives the inventory controls against a live test server after a guest login: levelling up with
 * materials, selling, equipping, card book rewards and the saved card list. BuyCards spends card
 * packs to get fresh cards. ServerCard and ServerRhythmPoint read the server's snapshot, so each
 * test can compare the client's state with what the server kept. TestServer.Call runs each control
 * call and pumps frames until its callback gives a code, and 1000 is the code every call here must
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Quaretra.Network.Model.Entity;
using Xunit;

namespace Quaretra.Tests
{
	public class InventoryTests
	{
		/// <summary>Cards bought as the store scene buys them: one-card packs for 30 diamonds, then into the inventory.</summary>
		static List<Card> BuyCards(int count)
		{
			var cards = new List<Card>();
			for (int i = 0; i < count; i++)
			{
				List<RecentProvide> list = null;
				// The callback stores the provided list before calling done, so the list is set by
				// the time Call returns with 1000.
				Assert.Equal(1000, TestServer.Call(done => StoreControl.BuyCardPack(CardStoreDataWrapper.GetData(2), (c, l) => { list = l; done(c); })));
				ViewControl.PlayPurchaseDonePopup(list, null);
				// GetCard fetches each bought card by objectId from the inventory, so the returned
				// list holds the inventory's own entries that the controls later change.
				cards.AddRange(list.SelectMany(p => p.ToCard()).Select(e => InventoryControl.GetCard(e.objectId)));
			}
			return cards;
		}

		static JObject ServerCard(TestServer s, long objectId)
		{
			// Gives null when the server no longer holds a card with that objectID, which the sell
			// and levelup tests use to prove the server removed it.
			return s.Server.Snapshot()["cards"].Children<JObject>().FirstOrDefault(c => (long)c["objectID"] == objectId);
		}

		static int ServerRhythmPoint(TestServer s)
		{
			var u = s.Server.Snapshot()["user"];
			// The tests compare UserControl.RhythmPoint with the sum of the server's paid and free
			// fields, not with either field alone.
			return (int)u["rhythmPoint"] + (int)u["freeRhythmPoint"];
		}

		static Card SeedCard(short code)
		{
			// An equipped card with the given code taken from the starting inventory; First throws
			// if there is none.
			return InventoryControl.CardMap.Values.First(c => c.Data.Code == code && c.IsEquip);
		}

		[Fact]
		public void LevelupWithTwoMaterialsRemovesBothAndRaisesTheCardAsTheServerAnswers()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var card = SeedCard(1);
				var materials = BuyCards(2);
				// Captured before the call: the expected cost is the sum of the materials'
				// MaterialPrice.
				int level = card.Level, rhythmPoint = UserControl.RhythmPoint, price = materials.Sum(m => m.MaterialPrice);

				CardIntensifyType[] results = null;
				Assert.Equal(1000, TestServer.Call(done => InventoryControl.Intensify(card, materials, (c, r) => { results = r; done(c); })));
				Assert.Equal(2, results.Length);
				Assert.All(materials, m => Assert.False(InventoryControl.CardMap.ContainsKey(m.ObjectId)));
				Assert.All(materials, m => Assert.Null(ServerCard(s, m.ObjectId)));
				var answer = ServerCard(s, card.ObjectId);
				Assert.True(card.Level > level);
				Assert.Equal((int)answer["level"], card.Level);
				Assert.Equal((int)answer["score"], card.Score);
				// Rhythm points fall by exactly the materials' price, and the client's total
				// matches the server's.
				Assert.Equal(rhythmPoint - price, UserControl.RhythmPoint);
				Assert.Equal(ServerRhythmPoint(s), UserControl.RhythmPoint);
			}
		}

		[Fact]
		public void SellingTwoCardsAddsTheirSellPrice()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var cards = BuyCards(2);
				int rhythmPoint = UserControl.RhythmPoint, price = cards.Sum(c => c.SellPrice);
				// A zero total would make the later balance check pass even if selling paid
				// nothing.
				Assert.True(price > 0);

				Assert.Equal(1000, TestServer.Call(done => InventoryControl.Sell(cards, done)));
				Assert.All(cards, c => Assert.False(InventoryControl.CardMap.ContainsKey(c.ObjectId)));
				Assert.All(cards, c => Assert.Null(ServerCard(s, c.ObjectId)));
				Assert.Equal(rhythmPoint + price, UserControl.RhythmPoint);
				Assert.Equal(ServerRhythmPoint(s), UserControl.RhythmPoint);
			}
		}

		[Fact]
		public void EquippingACardPutsItInItsArtistsSlotAndChangesTheAlbumBonus()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var card = BuyCards(1)[0];
				var album = InventoryControl.GetAlbum(card.Data.AlbumCode);
				int slot = card.Data.ArtistData.Index;
				Assert.True(card.Data.ArtistData.Birthday.Year > 1970);   // the card info shows it (InventoryScene)
				// Unequipping the slot's current card first gives an empty-slot bonus to compare
				// with; equipping the new card must bring back the full bonus.
				var old = album.Cards[slot];
				int full = album.Bonus;

				Assert.Equal(1000, TestServer.Call(done => InventoryControl.Unequip(old, done)));
				Assert.Null(album.Cards[slot]);
				int empty = album.Bonus;
				Assert.NotEqual(full, empty);

				Assert.Equal(1000, TestServer.Call(done => InventoryControl.Equip(card, done)));
				Assert.Same(card, album.Cards[slot]);
				Assert.True(card.IsEquip);
				Assert.Equal(full, album.Bonus);
				Assert.True((bool)ServerCard(s, card.ObjectId)["isEquip"]);
				Assert.False((bool)ServerCard(s, old.ObjectId)["isEquip"]);
			}
		}

		[Fact]
		public void CardBookRewardAddsItsCardAndMovesToTheNextReward()
		{
			using (var s = new TestServer())
			{
				s.Login();
				var book = CardBookControl.CardBook;
				Assert.Equal(1, book.RewardCode);
				var card = SeedCard(1);
				var material = BuyCards(1)[0];   // the same card: the upgrade's material
				Assert.False(book.IsReceive);

				// Upgrading registers the new grade in the book; its hearts reach the first reward.
				Assert.Equal(1000, TestServer.Call(done => InventoryControl.Upgrade(card, material, done)));
				Assert.Equal(CardGrade.B, card.Grade);
				Assert.False(InventoryControl.CardMap.ContainsKey(material.ObjectId));
				Assert.True(book.IsContains(card));
				Assert.True(book.IsReceive);

				// Keys are copied before the reward so the one new card can be told apart
				// afterwards.
				var before = InventoryControl.CardMap.Keys.ToList();
				Assert.Equal(1000, TestServer.Call(done => CardBookControl.GetReward(done)));
				var added = InventoryControl.CardMap.Values.Where(c => !before.Contains(c.ObjectId)).ToList();
				Assert.Single(added);
				Assert.NotNull(ServerCard(s, added[0].ObjectId));
				Assert.True(book.IsContains(added[0]));
				Assert.Equal(2, book.RewardCode);
				Assert.Equal(2, (int)s.Server.Snapshot()["cardBook"]["rewardCode"]);
			}
		}

		[Fact]
		public void TheCardListSavedByCardSaveSyncIsReadBackByCardLoadSync()
		{
			using (var s = new TestServer())
			{
				try
				{
					s.Login();
					bool saved = false;
					// The save runs asynchronously; the pump waits for its callback before the
					// card is bought.
					InventoryControl.CardSaveSync(() => saved = true);
					Assert.True(TestServer.Pump(() => saved), "save");
					long bought = BuyCards(1)[0].ObjectId;

					// The inventory loaded again as login loads it: only the card missing from the saved list is new.
					Assert.Equal(1000, TestServer.Call(done => InventoryControl.GetCardList(done)));
					bool opened = false;
					InventoryControl.Open(() => opened = true);
					Assert.True(TestServer.Pump(() => opened), "open");
					// One card was bought after the save, so it is the only card missing from the
					// saved list and the only one marked new.
					Assert.Equal(4, InventoryControl.CardMap.Count);
					Assert.All(InventoryControl.CardMap.Values, c => Assert.Equal(c.ObjectId == bought, c.IsNew));
					Assert.True(InventoryControl.IsNewMark);
				}
				finally
				{
					// Deleted even when an assert fails, so a later test does not read this test's
					// saved list.
					System.IO.File.Delete(AssetPathControl.INVENTORY_CACHE_PATH);   // the path is fixed for the process: no marks for later tests
				}
			}
		}
	}
}

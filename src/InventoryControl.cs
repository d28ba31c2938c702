/*
 * Holds the player's card inventory in static state: Open copies card entities from network
 * storage into CardMap, wraps each album definition in an Album that shares that map, and builds a
 * sorted list of the albums that are currently displayed. The CardMap, AlbumMap and
 * DisplayAlbumList exist only between Open and Close. Card operations send a CardInventoryCommand
 * request, and only on success do they change the local maps, albums, missions and rhythm points
 * and broadcast tunnel events. A card counts as new when its ObjectId is missing from an id list
 * that CardSaveSync writes to a cache file and CardLoadSync reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using Ext.Async;
using Ext.Unity3D;

namespace Quaretra
{
    public static class InventoryControl
    {
        public static int MaterialBonus = 10;
        public static int LevelupBonusPerfect = 50;
        public static int LevelupBonusSPerfect = 100;
        public static int MaxThemeLevel = 3;
        public static int MaxCardScore = 99;
        public static int MaxCardEnergy = 99;
        public static int MaxMaterial = 5;
        public static int MaxSellCount = 30;
        public static int AlbumGradeThemeBonusN0 = 0;
        public static int AlbumGradeThemeBonusN1 = 5000;
        public static int AlbumGradeThemeBonusN2 = 15000;
        public static int AlbumGradeThemeBonusN3 = 25000;
        public static int AlbumGradeThemeBonusC0 = 5000;
        public static int AlbumGradeThemeBonusC1 = 10000;
        public static int AlbumGradeThemeBonusC2 = 30000;
        public static int AlbumGradeThemeBonusC3 = 50000;
        public static int AlbumGradeThemeBonusB0 = 10000;
        public static int AlbumGradeThemeBonusB1 = 20000;
        public static int AlbumGradeThemeBonusB2 = 60000;
        public static int AlbumGradeThemeBonusB3 = 100000;
        public static int AlbumGradeThemeBonusA0 = 15000;
        public static int AlbumGradeThemeBonusA1 = 30000;
        public static int AlbumGradeThemeBonusA2 = 90000;
        public static int AlbumGradeThemeBonusA3 = 150000;
        public static int AlbumGradeThemeBonusS0 = 25000;
        public static int AlbumGradeThemeBonusS1 = 50000;
        public static int AlbumGradeThemeBonusS2 = 150000;
        public static int AlbumGradeThemeBonusS3 = 250000;
        public static int AlbumGradeThemeBonusR0 = 50000;
        public static int AlbumGradeThemeBonusR1 = 100000;
        public static int AlbumGradeThemeBonusR2 = 300000;
        public static int AlbumGradeThemeBonusR3 = 500000;

        /// <summary>
        /// The gate for every guarded getter and lookup below. Only Open and Close change it.
        /// </summary>
        public static bool IsOpened
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting IsNewMark always broadcasts the mark update, even when the value does not
        /// change.
        /// </summary>
        static bool isNewMark = false;
        public static bool IsNewMark
        {
            get
            {
                return isNewMark;
            }
            set
            {
                isNewMark = value;


                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "Inventory" });
            }
        }

        /// <summary>
        /// Keyed by card ObjectId. It is null before Open and after Close, and each Album built in
        /// Open receives this same instance.
        /// </summary>
        public static Dictionary<long, Card> CardMap
        {
            get;
            private set;
        }

        public static Dictionary<short, Album> AlbumMap
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the albums from AlbumMap that were displayed at the last refresh, sorted by
        /// Data.Index. Each album's DisplayIndex equals its position in this list.
        /// </summary>
        public static List<Album> DisplayAlbumList
        {
            get;
            private set;
        }

        public static int CardCount
        {
            get
            {
                if (IsOpened)
                {
                    return CardMap.Count;
                }

                return 0;
            }
        }

        public static int AlbumCount
        {
            get
            {
                if (IsOpened)
                {
                    return DisplayAlbumList.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Stored in PlayerPrefs, so the selection outlives Close. When nothing is stored, the
        /// getter falls back to the first displayed album, so DisplayAlbumList must then be
        /// non-null and non-empty. If that entry is null, the getter returns -1.
        /// </summary>
        public static short SelectedAlbumCode
        {
            get 
            {
                // GetInt returns the default -1 when the key is absent, and the int is narrowed to
                // short.
                short result = (short)PlayerPrefs.GetInt("inven_selected_album", -1);
                if (result == -1)
                {
                    Album album = DisplayAlbumList[0];
                    if (album != null)
                    {
                        result = album.Data.Code;
                    }
                }
                return result;
            }
            set 
            {
                PlayerPrefs.SetInt("inven_selected_album", (int)value);
            }
        }

        /// <summary>
        /// Resolves the stored code to an album and returns its DisplayIndex only if the album is
        /// displayed right now. Otherwise it rewrites the selection to index 0 through the setter
        /// and returns 0. Example: if the stored code names an album that is no longer displayed,
        /// the stored code becomes that of DisplayAlbumList[0].
        /// </summary>
        public static int SelectedAlbumIndex
        {
            get 
            {
                if (IsOpened)
                {
                    DateTime now = TimeControl.CurrentTime;
                    Album album = GetAlbum(SelectedAlbumCode);
                    if (album != null && album.IsDisplayed(now, CardMap))
                    {
                        return album.DisplayIndex;
                    }
                    // Reading this property can write PlayerPrefs as a side effect.
                    SelectedAlbumIndex = 0;
                }
                return 0;
            }
            set
            {
                if (IsOpened && DisplayAlbumList != null)
                {
                    // An out-of-range index is ignored, and the stored code stays as it was.
                    if (0 > value || DisplayAlbumList.Count <= value)
                    {
                        return;
                    }

                    Album album = DisplayAlbumList[value];
                    if (album != null)
                    {
                        SelectedAlbumCode = album.Data.Code;
                    }

                }
            }
        }

        public static Album SelectedAlbum
        {
            get 
            {
                if (IsOpened)
                {
                    // SelectedAlbumIndex yields either a DisplayIndex or 0, so an empty
                    // DisplayAlbumList throws here.
                    return DisplayAlbumList[SelectedAlbumIndex];
                }
                return null;
            }
        }

		/// <summary>
		/// Calling Close first makes a reopen discard the previous maps. The order matters: cards
		/// must be loaded before albums are built over them, albums before the display list, and
		/// the display list before the cache load that marks new cards. The caller's callback runs
		/// from the completion of that load task, not when Open returns.
		/// </summary>
		public static void Open (System.Action callback)
        {
            Close();
            IsOpened = true;

            CardMap = new Dictionary<long, Card>(32);
            AlbumMap = new Dictionary<short, Album>(8);

            // Walks the storage's linked list from First. The next node is taken before the entry
            // is added.
            var node = Network.Storage.Storage<long, Network.Model.Entity.CardEntity>.First;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;
                // Dictionary.Add throws on a repeated ObjectId.
                CardMap.Add(kv.Key, new Card(kv.Value));
            }
            // The storage is closed once its entries are copied into Card objects.
            Network.Storage.Storage<long, Network.Model.Entity.CardEntity>.Close();

            var enu = AlbumDataWrapper.Map.GetEnumerator();
            while (enu.MoveNext())
            {
                var kv = enu.Current;
                // Each Album is built with the now-filled CardMap.
                AlbumMap.Add(kv.Key, new Album(kv.Value, CardMap));
            }

            UpdateDisplayAlbumList();

            CardLoadSync(() =>
                {
                    if(callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Nulling the maps makes the guarded getters return 0 or null afterwards. Methods that
        /// skip the IsOpened check, such as AddCard, RemoveCard, HideNewMark and CardSaveSync, must
        /// be called only while the inventory is open.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;

                CardMap = null;
                AlbumMap = null;
                DisplayAlbumList = null;
            }
        }

        //----------------------------------------
        // CARD
        //----------------------------------------

        public static Card GetCard(long code)
        {
            // Returns null both when the inventory is closed and when the code is unknown.
            if (IsOpened)
            {
                Card card = null;
                if (CardMap.TryGetValue(code, out card))
                {
                    return card;
                }
            }
            return null;
        }

        //----------------------------------------
        // ALBUM
        //----------------------------------------

        public static Album GetAlbum(short code)
        {
            if (IsOpened)
            {
                Album album = null;
                if (AlbumMap.TryGetValue(code, out album))
                {
                    return album;
                }
            }
            return null;
        }

        /// <summary>
        /// Reuses the same list instance, refilling it with the albums whose IsDisplayed passes. An
        /// album whose check throws is logged and left out.
        /// </summary>
        public static void UpdateDisplayAlbumList()
        {
            if (IsOpened)
            {
                if (DisplayAlbumList == null)
                {
                    DisplayAlbumList = new List<Album>();
                }

                DisplayAlbumList.Clear();

                // One timestamp makes every album be judged at the same instant.
                var now = TimeControl.CurrentTime;

                var enu = AlbumMap.GetEnumerator();
                while(enu.MoveNext())
                {
                    try
                    {
                        var album = enu.Current.Value;
                        if (album.IsDisplayed(now, CardMap))
                        {
                            DisplayAlbumList.Add(album);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }

                // Sorts ascending by Data.Index. Example: indexes 5, 2, 9 become the order 2, 5, 9
                // with DisplayIndex 0, 1, 2. List.Sort is not stable, so albums with equal Index
                // can come out in either order.
                DisplayAlbumList.Sort((Album l, Album r) =>
                    {
                        return l.Data.Index < r.Data.Index ? -1 : l.Data.Index > r.Data.Index ? 1 : 0;
                    }
                );

                for (int i = 0; i < DisplayAlbumList.Count; i++)
                {
                    var album = DisplayAlbumList[i];
                    if (album == null)
                    {
                        continue;
                    }
                    album.DisplayIndex = i;
                }
            }
        }

		/// <summary>
		/// Refreshes the displayed albums and recomputes the new-card flags from the cache, with no
		/// completion callback.
		/// </summary>
		public static void CheckNewMark()
        {
            UpdateDisplayAlbumList();

            CardLoadSync(null);
        }

        /// <summary>
        /// Only removes the card from CardMap. Album equip state is not touched here. Both events
        /// fire after the removal.
        /// </summary>
        public static void RemoveCard(Card card)
        {
            if (card != null)
            {
                CardMap.Remove(card.ObjectId);

                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.remove", null);

                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);
            }
        }

        //----------------------------------------
        // CARD LIST
        //----------------------------------------

		public static void AddCard(Card card)
        {
            // IsNew and IsNewMark are set before CardMap.Add, so a duplicate ObjectId throws after
            // the mark has already been broadcast.
            if (card != null)
            {
                card.IsNew = true;

                IsNewMark = true;

                CardMap.Add(card.ObjectId, card);

                MissionControl.GetCard(1);

                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.get", null);

                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);
            }
        }

		/// <summary>
		/// A null list is logged and nothing changes. Null entries are skipped, but MissionControl
		/// gets cards.Count, which includes them. Example: three entries with one null add 2 cards
		/// and call GetCard(3).
		/// </summary>
		public static void AddCardList(List<Card> cards)
        {
            if (cards == null)
            {
                Debug.LogWarning("[INVENTORY_CONTROL]");
                return;
            }

            for (int i = 0; i < cards.Count; i++)
            {
                Card card = cards[i];
                if (card == null)
                {
                    continue;
                }

                card.IsNew = true;

                CardMap.Add(card.ObjectId, card);
            }

            // This is set even when the list is empty.
            IsNewMark = true;

            MissionControl.GetCard(cards.Count);

            Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.get", null);

            Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);

        }

        /// <summary>
        /// Picks the highest Grade and breaks ties by the higher Level. On an equal grade and
        /// level, the card met first in dictionary enumeration is kept. Example: (grade 3, level
        /// 5), (3, 7), (4, 1) gives (4, 1).
        /// </summary>
        public static Card GetBestCard()
        {
            if (IsOpened)
            {
                Card card = null;
                if (0 < CardMap.Count)
                {
                    var enu = CardMap.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        if (card == null)
                        {
                            card = enu.Current.Value;
                            continue;
                        }

                        if (enu.Current.Value.Grade > card.Grade)
                        {
                            card = enu.Current.Value;
                            continue;
                        }

                        if (enu.Current.Value.Grade == card.Grade)
                        {
                            if (enu.Current.Value.Level > card.Level)
                            {
                                card = enu.Current.Value;
                                continue;
                            }
                        }
                    }
                }

                return card;
            }
            return null;
        }

        /// <summary>
        /// Copies the card's current fields into a new CardEntity, with the given code as its card
        /// field.
        /// </summary>
        public static Network.Model.Entity.CardEntity ToCard(this Card item, short code)
        {
            return new Network.Model.Entity.CardEntity()
            {
                objectId = item.ObjectId,
                energy = item.Energy,
                score = item.Score,
                level = item.Level,
                grade = item.Grade,
                isEquip = item.IsEquip,
                card = code
            };
        }

        /// <summary>
        /// Clears IsNew on every card and broadcasts through IsNewMark. It does not write the
        /// cache, so a later CardLoadSync can mark the same cards again.
        /// </summary>
        public static void HideNewMark()
        {
            Card card = null;
            var enu = CardMap.GetEnumerator();
            while(enu.MoveNext())
            {
                card = enu.Current.Value;
                card.IsNew = false;
            }

            IsNewMark = false;
        }

        /// <summary>
        /// Snapshots every current ObjectId and clears IsNewMark at once, before the queued save
        /// runs. Per-card IsNew flags are left unchanged.
        /// </summary>
        public static void CardSaveSync(System.Action callback = null)
        {
            Card card = null;
            List<long> array = new List<long>();
            var enu = CardMap.GetEnumerator();
            while (enu.MoveNext())
            {
                card = enu.Current.Value;
                array.Add(card.ObjectId);
            }

            IsNewMark = false;

            // The signal's condition turns true once Close runs, which ties the task to the open
            // inventory.
            Ext.Unity3D.CoroutineTaskManager.AddTask(
                FileControl.OnSaveTask(new CancellableSignal(() => !IsOpened, null, 1),
                AssetPathControl.INVENTORY_CACHE_PATH,
                array,
                callback)
            );
        }

        /// <summary>
        /// Any card whose ObjectId is missing from the cached list is marked new. If the load
        /// yields null, every card is marked new. IsNewMark is true only if this pass marked at
        /// least one card, and cards already new stay new without counting. Example: cache [1, 2]
        /// with cards 1, 2, 3 marks card 3 and sets IsNewMark to true.
        /// </summary>
        public static void CardLoadSync(System.Action callback = null)
        {
            Ext.Unity3D.CoroutineTaskManager.AddTask(
                FileControl.OnLoadTask<List<long>>(new CancellableSignal(() => !IsOpened, null, 1), 
                AssetPathControl.INVENTORY_CACHE_PATH, 
                (List<long> array)=>
                {
                    bool isNewMark = false;
                    // This runs when the load completes, so it reads CardMap as it is at that
                    // moment, not when the task was queued.
                    var enu = CardMap.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        Card card = enu.Current.Value;
                        if (card == null)
                        {
                            continue;
                        }

                        if (array != null)
                        {
                            if (!array.Contains(card.ObjectId))
                            {
                                isNewMark = true;
                                card.IsNew = true;
                            }
                        }
                        else
                        {
                            isNewMark = true;
                            card.IsNew = true;
                        }
                    }
                    IsNewMark = isNewMark;

                    if(callback != null)
                    {
                        callback();
                    }
                }));
        }

        /// <summary>
        /// A null card gives -7000 without any request. On success the card's album equips it and
        /// the result is 1000, or -1000 if the album is not found. A failed request passes
        /// handle.code through. The callback is optional throughout.
        /// </summary>
        public static void Equip(Card card, System.Action<int> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.equip((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        Album album = GetAlbum(card.Data.AlbumData.Code);
                        if (album != null)
                        {
                            album.EquipCard(card);

                            if (callback != null)
                            {
                                callback(1000);
                            }
                        }
                        else if (callback != null)
                        {
                            callback(-1000);
                        }
                    }
                    else if(callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId
            );
        }

		/// <summary>
		/// On success every non-null card is equipped into its album, and cards whose album is
		/// missing are skipped. The result is 1000 in every success case.
		/// </summary>
		public static void MulitEquip (List<Card> cardList, System.Action<int> callback)
        {
            List<long> objectIdList = CardExtension.GetObjectIdList(cardList);

            if (objectIdList == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.multiEquip((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        for (int i = 0; i < cardList.Count; i++)
                        {
                            Card card = cardList[i];
                            if (card == null)
                            {
                                continue;
                            }

                            Album album = GetAlbum(card.Data.AlbumData.Code);
                            if (album != null)
                            {
                                album.EquipCard(card);
                            }
                        }

                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else if(callback != null)
                    {
                        callback(handle.code);
                    }
                },
                objectIdList
            );
        }

		/// <summary>
		/// Mirrors Equip but calls UnequipCard, with the same result values.
		/// </summary>
		public static void Unequip(Card card, System.Action<int> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.unequip((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        Album album = GetAlbum(card.Data.AlbumData.Code);
                        if (album != null)
                        {
                            album.UnequipCard(card);

                            if (callback != null)
                            {
                                callback(1000);
                            }
                        }
                        else if (callback != null)
                        {
                            callback(-1000);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId
            );
        }

		/// <summary>
		/// prevLevel is captured before the request so the level gain can be measured after
		/// SetAccount replaces the card's state. Example: level 3 becoming 5 reports CardLevelup(2,
		/// ...).
		/// </summary>
		public static void Intensify(Card card, List<Card> materialCardList, System.Action<int, CardIntensifyType[]> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000, null);
                }
                return;
            }

            List<long> objectIdList = CardExtension.GetObjectIdList(materialCardList);

            if (objectIdList == null)
            {
                if (callback != null)
                {
                    callback(-7000, null);
                }
                return;
            }

            int prevLevel = card.Level;

            Network.Command.CardInventoryCommand.intensify((Network.Client.NetworkHandler handle, Network.Model.Entity.CardIntensify cardIntensify) =>
                {
                    if (handle.isSucceed)
                    {
                        Album album = GetAlbum(card.Data.AlbumCode);
                        if (album != null)
                        {
                            int useRhythmPoint = 0;

                            // Material cards are paired with the result entries by position, so
                            // materialCardList needs at least intensifyResult.Length entries. Each
                            // paired card's MaterialPrice is added to the cost, and the card
                            // leaves CardMap.
                            for (int i = 0; i < cardIntensify.intensifyResult.Length; i++)
                            {
                                Card materialCard = materialCardList[i];
                                if (materialCard == null)
                                {
                                    continue;
                                }

                                useRhythmPoint += materialCard.MaterialPrice;

                                CardMap.Remove(materialCard.ObjectId);
                            }

                            // Runs after the materials have left CardMap and before the card takes
                            // its new server state.
                            album.BonusCheck(card.Data.ThemeCode);

                            card.SetAccount(cardIntensify.card);

                            StoreControl.SetCardLevelConditionItem(card.Level);

                            MissionControl.CardLevelup(card.Level - prevLevel, cardIntensify.intensifyResult);
                            MissionControl.UseRhythmPoint(useRhythmPoint);

                            // The summed material prices are deducted only after the mission
                            // updates.
                            UserControl.DecreaseRhythmPoint(useRhythmPoint);

                            Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);

                            TrackingControl.TrackEvent("01_economy", "02_useRhythmPoint", "Normal", "CardLevelup", "Quantity", useRhythmPoint, "CardLevelup", useRhythmPoint, null, 0);

                            if (callback != null)
                            {
                                callback(1000, cardIntensify.intensifyResult);
                            }
                        }
                        else if (callback != null)
                        {
                            callback(-1000, null);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code, null);
                    }
                },
                card.ObjectId,
                objectIdList
            );
        }

		/// <summary>
		/// On success the server state is applied and the card is marked new. Everything else waits
		/// for CardBookControl.Regist. The caller receives Regist's responseCode rather than a
		/// fixed 1000, or -1000 if the album is missing.
		/// </summary>
		public static void Upgrade(Card card, Card materialCard, System.Action<int> callback)
        {
            if (card == null || materialCard == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.upgrade((Network.Client.NetworkHandler handle, Network.Model.Entity.CardIntensify cardIntensify) =>
                {
                    if (handle.isSucceed)
                    {
                        card.SetAccount(cardIntensify.card);
                        card.IsNew = true;

                        CardBookControl.Regist(card, (int responseCode) =>
                            {
                                Album album = GetAlbum(card.Data.AlbumCode);

                                if (album != null)
                                {
                                    // The price is read from the material card before it leaves
                                    // CardMap.
                                    int useRhythmPoint = materialCard.UpgradePrice;

                                    CardMap.Remove(materialCard.ObjectId);
                                    album.BonusCheck(card.Data.ThemeCode);

                                    // This uses card.Grade after SetAccount, so it is the upgraded
                                    // grade.
                                    MissionControl.CardUpgrade(card.Grade);
                                    MissionControl.UseRhythmPoint(useRhythmPoint);

                                    UserControl.DecreaseRhythmPoint(useRhythmPoint);

                                    TrackingControl.TrackEvent("01_economy", "02_useRhythmPoint", "Normal", "CardUpgrade", "Quantity", useRhythmPoint, "CardUpgrade", useRhythmPoint, null, 0);

                                    Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);


                                    if (callback != null)
                                    {
                                        callback(responseCode);
                                    }
                                }
                                else if (callback != null)
                                {
                                    callback(-1000);
                                }
                            }
                        );
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId,
                materialCard.ObjectId
            );
        }

        /// <summary>
        /// On success the SellPrice of each non-null card is summed and each card leaves CardMap.
        /// The total held in useRhythmPoint is then credited to FreeRhythmPoint, not deducted.
        /// </summary>
        public static void Sell(List<Card> cardList, System.Action<int> callback)
        {
            List<long> objectIdList = CardExtension.GetObjectIdList(cardList);

            if (objectIdList == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.sell((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        int useRhythmPoint = 0;

                        for (int i = 0; i < cardList.Count; i++)
                        {
                            Card card = cardList[i];
                            if (card == null)
                            {
                                continue;
                            }

                            useRhythmPoint += card.SellPrice;

                            CardMap.Remove(card.ObjectId);
                        }

                        TrackingControl.TrackEvent("01_economy", "01_earnRhythmPoint", "Normal", "Sell", "Quantity", useRhythmPoint, "Paid_Quantity", useRhythmPoint, "Free_Sell", useRhythmPoint);

                        UserControl.FreeRhythmPoint += useRhythmPoint;

                        Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.card.count", null);

                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                objectIdList
            );
        }

		/// <summary>
		/// The local lock flag changes only after the server confirms.
		/// </summary>
		public static void Lock(Card card, System.Action<int> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.lockCard((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        card.IsLock = true;

                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else if(callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId
            );
        }

		/// <summary>
		/// The local flag is cleared only after the server confirms.
		/// </summary>
		public static void Unlock(Card card, System.Action<int> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }


            Network.Command.CardInventoryCommand.unlockCard((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        card.IsLock = false;

                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId
            );
        }

        public static void FavoriteCard(Card card, System.Action<int> callback)
        {
            if (card == null)
            {
                if (callback != null)
                {
                    callback(-7000);
                }
                return;
            }

            Network.Command.CardInventoryCommand.favoriteCard((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        // UserControl receives the card's Entity, not the Card wrapper.
                        UserControl.SetFavoriteCard(card.Entity);

                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                card.ObjectId
            );
        }

		/// <summary>
		/// A success returns 1000 without touching the maps. A failure calls Close, nulling every
		/// map before the callback runs.
		/// </summary>
		public static void GetCardList(System.Action<int> callback)
        {
            Network.Command.CardInventoryCommand.getCardList((Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        if (callback != null)
                        {
                            callback(1000);
                        }
                    }
                    else
                    {
                        Close();
                        if (callback != null)
                        {
                            callback(handle.code);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The first pass keeps one card per album and artist pair, the one with the highest
        /// StatSummary, and the earlier card wins a tie. The second pass keeps a card only if its
        /// album slot is empty or holds a weaker card. Example: A (album 1, artist 2, stat 40), B
        /// (same pair, stat 55) and C (album 2, stat 30) leave B and C. B is then dropped if its
        /// slot holds stat 60. cardItems must be non-null with no null entries.
        /// </summary>
        public static void AutoEquip (List<Card> cardItems)
        {
            List<Card> list = new List<Card>(cardItems.Count);

            for (int i = 0; i < cardItems.Count; i++)
            {
                Card card = cardItems[i];

                Card baseCard = null;
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Data.AlbumCode == card.Data.AlbumCode)
                    {
                        if (list[j].Data.ArtistCode == card.Data.ArtistCode)
                        {
                            baseCard = list[j];
                            break;
                        }
                    }
                }

                if (baseCard == null)
                {
                    list.Add(card);
                    continue;
                }

                if (baseCard.StatSummary < card.StatSummary)
                {
                    // The replacement moves to the end of the list, which only changes the order
                    // of the equip request.
                    list.Remove(baseCard);
                    list.Add(card);
                    continue;
                }
            }

            List<Card> equipList = new List<Card>();
            for (int i = 0; i < list.Count; i++)
            {
                Card card = list[i];
                if (card == null)
                {
                    continue;
                }

                int artistIndex = card.Data.ArtistData.Index;

                Album album = GetAlbum(card.Data.AlbumCode);
                if(album == null)
                {
                    continue;
                }

                bool canEquip = true;

                // The album's Cards array is indexed by the artist's Index, so that index must
                // fall within the array.
                Card equipCard = album.Cards[artistIndex];
                if(equipCard != null)
                {
                    if(equipCard.StatSummary >= card.StatSummary)
                    {
                        canEquip = false;
                    }
                }

                if (canEquip)
                {
                    equipList.Add(card);
                }
            }

            if (0 < equipList.Count)
            {
                // All the chosen cards go out in one multi-equip request. The indicator completes
                // whatever the response code is.
                LoadingIndicator.Active();

                MulitEquip
                (
                    equipList,
                    (int responseCode) =>
                        {
                            LoadingIndicator.Complete();
                        }
                );
            }
        }
        
    }
}

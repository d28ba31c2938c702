/*
 * Collects the rewards the server hands out as RecentProvide entries into per-tag totals that
 * other code can read back afterwards. Open creates an empty tag map and Close drops it; while the
 * control is closed, both GetData overloads return null, so AddReward records nothing. AddReward
 * picks the Data bucket for its tag, creating it on first use, and routes each entry by item
 * category. Currencies and counters are summed and profiles are appended. Card items go to Data,
 * which pushes the cards into InventoryControl and files them either as a pack with a sprite index
 * or into one merged card sheet.
 */
using System.Collections.Generic;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using UnityEngine;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Model.Protocol;

namespace Quaretra
{
    public class ProvideControl
    {
        #region PROPERTY_STATIC

        /// <summary>
        /// True between Open and Close. Every lookup and add checks it, so rewards fed in while it
        /// is false are dropped rather than queued.
        /// </summary>
        public static bool IsOpened
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps a tag to its accumulated rewards. It is null before the first Open and after Close,
        /// unless Clear has run since; Clear creates an empty map without setting IsOpened.
        /// </summary>
        public static Dictionary<string, Data> Map
        {
            get;
            private set;
        }

        #endregion

        #region METHOD_STATIC

        /// <summary>
        /// Calls Close first, so a second Open always starts from a fresh, empty map instead of
        /// keeping earlier tags.
        /// </summary>
        public static void Open()
        {
            Close();
            IsOpened = true;
            Map = new Dictionary<string, Data>();
        }

        /// <summary>
        /// Acts only when the control is open, so calling it twice, or before any Open, does
        /// nothing.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                Map = null;
            }
        }

        /// <summary>
        /// Empties the map for a new batch of rewards without changing IsOpened. A null map is
        /// created first, so this does not throw; but if the control is closed, GetData still
        /// returns null and the new map goes unused.
        /// </summary>
        public static void Clear()
        {
            if (null == Map)
            {
                Map = new Dictionary<string, Data>();
            }

            Map.Clear();
        }

        /// <summary>
        /// Returns the bucket for an existing tag. It returns null when the control is closed or
        /// when nothing has been added under the tag. A null tag makes Dictionary.TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static Data GetData(string tag)
        {
            if (IsOpened)
            {
                Data data = null;
                if (Map.TryGetValue(tag, out data))
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Get-or-create: reuses the bucket found by GetData(tag), otherwise adds a new zeroed Data
        /// under the tag, so later calls with the same tag keep summing into one object. Returns
        /// null only when the control is closed.
        /// </summary>
        public static Data GetData(RecentProvide provide, string tag)
        {
            if (IsOpened)
            {
                Data data = GetData(tag);
                if (null == data)
                {
                    data = new Data();
                    Map.Add(tag, data);
                }

                return data;
            }

            return null;
        }

        /// <summary>
        /// Passes each non-null entry to AddReward in list order, all under one tag; a null list is
        /// ignored. ScheduleControl.GetReward relies on the default tag "all".
        /// </summary>
        public static void AddRewards(List<RecentProvide> provideList, string tag = "all")
        {
            if (null == provideList)
            {
                return;
            }

            for (int i = 0; i < provideList.Count; ++i)
            {
                RecentProvide provide = provideList[i];
                if (null == provide)
                {
                    continue;
                }

                AddReward(provide, tag);
            }
        }

        /// <summary>
        /// An entry whose category the switch does not handle still creates its tag's bucket but
        /// adds nothing to it.
        /// </summary>
        public static void AddReward(RecentProvide provide, string tag = "all")
        {
            if (null == provide)
            {
                return;
            }

            Data data = GetData(provide, tag);
            if (null != data)
            {
                // Categories in the first card group may become pack entries with a sprite index,
                // while the second group always goes to the card sheet. Counter categories add
                // their quantity: two FreeRuby entries of 50 and 30 leave FreeRuby at 80, and Ruby
                // at 80 plus PaidRuby.
                switch (provide.item)
                {
                    case ItemCategory.CardPackNormal:
                    case ItemCategory.CardPackPremium:
                    case ItemCategory.CardPackRuby:
                    case ItemCategory.CardPackSign:
                    case ItemCategory.CardPackPrism:
                        data.AddCardPack(provide);
                        break;

                    case ItemCategory.CardPackSpecial:
                    case ItemCategory.CardPackC:
                    case ItemCategory.CardPackB:
                    case ItemCategory.CardPackA:
                    case ItemCategory.CardPackS:
                    case ItemCategory.CardPackR:
                    case ItemCategory.CardPackDesign:
                        data.AddSpecialCard(provide);
                        break;

                    case ItemCategory.PaidRuby:
                        data.PaidRuby += provide.quantity;
                        break;

                    case ItemCategory.FreeRuby:
                        data.FreeRuby += provide.quantity;
                        break;

                    case ItemCategory.PaidDiamond:
                        data.PaidDiamond += provide.quantity;
                        break;

                    case ItemCategory.FreeDiamond:
                        data.FreeDiamond += provide.quantity;
                        break;

                    case ItemCategory.PaidRhythmPoint:
                        data.PaidRhythmPoint += provide.quantity;
                        break;

                    case ItemCategory.FreeRhythmPoint:
                        data.FreeRhythmPoint += provide.quantity;
                        break;

                    case ItemCategory.PaidHeadphone:
                        data.PaidHeadphone += provide.quantity;
                        break;

                    case ItemCategory.FreeHeadphone:
                        data.FreeHeadphone += provide.quantity;
                        break;

                    case ItemCategory.NicknameChanger:
                        data.NicknameChanger += provide.quantity;
                        break;

                    case ItemCategory.PassTicket:
                        data.PassTicket += provide.quantity;
                        break;

                    case ItemCategory.Exp:
                        data.Exp += provide.quantity;
                        break;

                    // Each profile entry appends one code obtained through ToProfile. Quantity is
                    // not read here, and repeated codes are kept as separate entries.
                    case ItemCategory.Profile:
                        data.Profiles.AddLast(provide.ToProfile().profileCode);
                        break;
                }
            }
        }

        #endregion

        #region CLASS

        /// <summary>
        /// One group of cards granted by a single reward entry, with its category and the sprite
        /// index chosen in AddCardPack, or -1 when none applies.
        /// </summary>
        public class CardRaw
        {
            public List<Card> Cards;

            public ItemCategory ItemType;

            public int PackSpriteIndex;
        }

        /// <summary>
        /// Running totals for one tag. Paid and free amounts of each currency are kept apart, and
        /// the read-only Ruby, Diamond, RhythmPoint and Headphone properties add each pair
        /// together.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Card rewards that received a sprite index, in arrival order.
            /// </summary>
            public LinkedList<CardRaw> CardPack;

            /// <summary>
            /// Filled only through ExtractCardSheet, which keeps it at one node at most; that
            /// node's card list grows with each later addition.
            /// </summary>
            public LinkedList<CardRaw> CardSheet;

            public LinkedList<int> Profiles;

            #region PROPERTY

            // ruby

            public int PaidRuby;
            public int FreeRuby;

            public int Ruby
            {
                get
                {
                    return this.PaidRuby + this.FreeRuby;
                }
            }

            // diamond

            public int PaidDiamond;
            public int FreeDiamond;

            public int Diamond
            {
                get
                {
                    return this.PaidDiamond + this.FreeDiamond;
                }
            }

            // rp

            public int PaidRhythmPoint;
            public int FreeRhythmPoint;

            public int RhythmPoint
            {
                get
                {
                    return this.PaidRhythmPoint + this.FreeRhythmPoint;
                }
            }

            // headphone

            public int PaidHeadphone;
            public int FreeHeadphone;

            public int Headphone
            {
                get
                {
                    return this.PaidHeadphone + this.FreeHeadphone;
                }
            }

            // nickname changer
            public int NicknameChanger;

            // pass ticket
            public int PassTicket;

            // exp
            public int Exp;

            #endregion

            /// <summary>
            /// Creates the three lists empty, so AddCardPack, ExtractCardSheet and AddReward can
            /// append without null checks. All counters start at zero.
            /// </summary>
            public Data()
            {
                this.CardPack = new LinkedList<CardRaw>();
                this.CardSheet = new LinkedList<CardRaw>();
                this.Profiles = new LinkedList<int>();

                this.PaidRuby = 0;
                this.FreeRuby = 0;
                this.PaidDiamond = 0;
                this.FreeDiamond = 0;
                this.PaidRhythmPoint = 0;
                this.FreeRhythmPoint = 0;
                this.PaidHeadphone = 0;
                this.FreeHeadphone = 0;

                this.NicknameChanger = 0;
                this.PassTicket = 0;
                this.Exp = 0;
            }

            // card

            public void AddCardPack(RecentProvide provide)
            {
                // Converts the entry to cards, adds them to the inventory, then records them. An
                // entry that converts to null or to no cards is skipped entirely, including the
                // inventory step.
                if (null == provide)
                {
                    return;
                }

                // 카드
                List<Card> cardList = Card.ConvertCardList(provide);
                if (null != cardList && 0 < cardList.Count)
                {
                    // Cards reach InventoryControl here, before it is decided whether they land in
                    // CardPack or CardSheet.
                    InventoryControl.AddCardList(cardList);

                    // cardPack
                    CardRaw raw = new CardRaw();
                    {
                        raw.Cards = cardList;
                        raw.ItemType = provide.item;
                        raw.PackSpriteIndex = -1;

                        // The index depends on category and quantity. Normal and Premium map
                        // quantities 1, 10 and 20 to 0, 1 and 2; Sign and Ruby map them to 3, 4
                        // and 5; Prism maps them to 6, 7 and 8. For example, CardPackSign with
                        // quantity 10 gives 4, while CardPackNormal with quantity 5 keeps -1.
                        if (ItemCategory.CardPackNormal == provide.item)
                        {
                            switch (provide.quantity)
                            {
                                case 1:
                                    raw.PackSpriteIndex = 0;
                                    break;
                                case 10:
                                    raw.PackSpriteIndex = 1;
                                    break;
                                case 20:
                                    raw.PackSpriteIndex = 2;
                                    break;
                            }
                        }
                        else if (ItemCategory.CardPackSign == provide.item)
                        {
                            switch (provide.quantity)
                            {
                                case 1:
                                    raw.PackSpriteIndex = 3;
                                    break;
                                case 10:
                                    raw.PackSpriteIndex = 4;
                                    break;
                                case 20:
                                    raw.PackSpriteIndex = 5;
                                    break;
                            }
                        }
                        else if (ItemCategory.CardPackPrism == provide.item)
                        {
                            switch (provide.quantity)
                            {
                                case 1:
                                    raw.PackSpriteIndex = 6;
                                    break;
                                case 10:
                                    raw.PackSpriteIndex = 7;
                                    break;
                                case 20:
                                    raw.PackSpriteIndex = 8;
                                    break;
                            }
                        }
                        else if (ItemCategory.CardPackPremium == provide.item)
                        {
                            switch (provide.quantity)
                            {
                                case 1:
                                    raw.PackSpriteIndex = 0;
                                    break;
                                case 10:
                                    raw.PackSpriteIndex = 1;
                                    break;
                                case 20:
                                    raw.PackSpriteIndex = 2;
                                    break;
                            }
                        }
                        else if (ItemCategory.CardPackRuby == provide.item)
                        {
                            switch (provide.quantity)
                            {
                                case 1:
                                    raw.PackSpriteIndex = 3;
                                    break;
                                case 10:
                                    raw.PackSpriteIndex = 4;
                                    break;
                                case 20:
                                    raw.PackSpriteIndex = 5;
                                    break;
                            }
                        }
                    }
                    // A pack with a matched index is stored as its own entry. Any other quantity
                    // falls through to the merged card sheet, as in the Normal quantity 5 example.
                    if (-1 != raw.PackSpriteIndex)
                    {
                        this.CardPack.AddLast(raw);
                    }
                    else
                    {
                        ExtractCardSheet(raw);
                    }
                }
            }

            /// <summary>
            /// Handles the special and lettered pack categories. Cards enter the inventory as in
            /// AddCardPack, but they never get a sprite index and always go to the card sheet.
            /// </summary>
            public void AddSpecialCard(RecentProvide provide)
            {
                if (null == provide)
                {
                    return;
                }

                // 카드
                List<Card> cardList = Card.ConvertCardList(provide);
                if (null != cardList && 0 < cardList.Count)
                {
                    InventoryControl.AddCardList(cardList);

                    // cardPack
                    CardRaw raw = new CardRaw();
                    {
                        raw.Cards = cardList;
                        raw.ItemType = provide.item;
                        raw.PackSpriteIndex = -1;
                    }

                    // 시트
                    ExtractCardSheet(raw);
                }
            }

            /// <summary>
            /// Merges cards into the last sheet entry by appending to that entry's own Cards list,
            /// so the first CardRaw's list object keeps growing. The given CardRaw is stored only
            /// when the sheet is empty. For example, rewards of 2, 5 and 1 cards yield one sheet
            /// node holding 8 cards, with the first entry's ItemType.
            /// </summary>
            private void ExtractCardSheet(CardRaw raw)
            {
                List<Card> cardList = null;

                LinkedListNode<CardRaw> node = this.CardSheet.Last;
                if (null != node)
                {
                    cardList = node.Value.Cards;
                    cardList.AddRange(raw.Cards);
                }
                else
                {
                    this.CardSheet.AddLast(raw);
                }
            }

            public void AddProfile(RecentProvide provide)
            {
                if (null == provide)
                {
                    return;
                }
            }
        }

        #endregion
    }
}

/*
 * Holds the current player's card book in static state and keeps a "new" mark in step with it;
 * every set of IsNewMark broadcasts a MyRoom/CardBook mark update. GetList fetches a book and
 * opens it only when the requested object id is the logged-in user's; Open then queues a load of
 * the local cache, which can raise the mark. The Regist overloads reduce reward lists, single
 * provides or single cards to cards not yet in the book, send their object ids to the server, and
 * on success add them as slots and set the mark. GetReward claims the book's current reward,
 * registers any cards in it, then advances the book and queues the rewards.
 */
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Ext.Async;
using Ext.Unity3D;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Quaretra
{
    public static class CardBookControl
    {
        public static bool IsOpened { get; private set; }

        public static CardBook CardBook { get; private set; }

        static bool isNewMark = false;
        /// <summary>
        /// The setter broadcasts even when the value does not change, so every assignment triggers
        /// a mark refresh.
        /// </summary>
        public static bool IsNewMark
        {
            get { return isNewMark; }
            set
            {
                isNewMark = value;
                Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "MyRoom", "CardBook" });
            }
        }

        /// <summary>
        /// The response must be a JToken; any other object makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static CardBook Create(object response)
        {
            JToken json = (JToken)response;
            CardBook cardBook = new CardBook(json);
            return cardBook;
        }

        /// <summary>
        /// LoadSync is queued only after CardBook is assigned, so the load callback fills the newly
        /// opened book.
        /// </summary>
        public static void Open(CardBook cardBook)
        {
            Close();

            IsOpened = true;

            CardBook = cardBook;

            LoadSync();
        }

        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                CardBook = null;
            }
        }

        /// <summary>
        /// A book in the IsReceive state raises the mark at once. Otherwise, including when no book
        /// is open, the cache load is queued, and that load may raise the mark from stored data.
        /// </summary>
        public static void CheckNewMark()
        {
            // The static property is read once, so the null check and the later use see the same
            // book.
            CardBook cardBook = CardBook;
            if (cardBook != null && cardBook.IsReceive) // 새로운 알림 표시를 보여주는 조건
            {
                IsNewMark = true;
                return;
            }
            else
            {
                LoadSync();
            }
        }

        public static bool IsFirstGet(Card card)
        {
            CardBook cardBook = CardBook;
            if (cardBook == null)
            {
                return false;
            }
            return cardBook.IsFirstGet(card);
        }

        /// <summary>
        /// Returns null when no book is open; otherwise it returns the names of the non-null chart
        /// entries in list order, which may be an empty list.
        /// </summary>
        public static List<string> GetArtistNames()
        {
            CardBook cardBook = CardBook;
            if (cardBook == null)
            {
                return null;
            }
            List<string> list = new List<string>();
            for (int i = 0; i < cardBook.ChartList.Count; i++)
            {
                CardBookChart card = cardBook.ChartList[i];
                if (card == null)
                {
                    continue;
                }

                list.Add(card.Name);
            }
            return list;
        }

        /// <summary>
        /// Keeps only non-null cards that the book does not already contain. Returns null for a
        /// null provide or a failed conversion. It reads CardBook without a null check, so a book
        /// must be open.
        /// </summary>
        static List<Card> ExtractCardList(RecentProvide provide)
        {
            if (provide == null)
            {
                return null;
            }
            List<Card> cardList = Card.ConvertCardList(provide);
            if (cardList == null)
            {
                return null;
            }
            List<Card> list = new List<Card>();
            for (int i = 0; i < cardList.Count; i++)
            {
                Card card = cardList[i];
                if (card == null)
                {
                    continue;
                }
                if (CardBook.IsContains(card))
                {
                    continue;
                }
                list.Add(card);
            }
            return list;
        }

        /// <summary>
        /// The mark is cleared even when no book is open.
        /// </summary>
        public static void HideNew()
        {
            CardBook cardBook = CardBook;
            if (cardBook != null)
            {
                cardBook.HideNew();
            }
            IsNewMark = false;
        }

        /// <summary>
        /// The book writes its state into the string list, then a file-save task is queued for the
        /// cache path; the signal's predicate reports cancellation once the control is closed. With
        /// no book open, an empty list is saved.
        /// </summary>
        public static void SaveSync(Action callback = null)
        {
            List<string> list = new List<string>();

            CardBook cardBook = CardBook;
            if (cardBook != null)
            {
                cardBook.SaveSync(list);
            }

            CoroutineTaskManager.AddTask(FileControl.OnSaveTask(new CancellableSignal(() =>
            {
                return !IsOpened;
            }, null, 1), AssetPathControl.CARD_BOOK_CACHE_PATH, list, callback));
        }

        /// <summary>
        /// The book is read when the load finishes, not when it is queued. The mark is cleared
        /// before loading and raised again only when the book reports new entries, so the inner
        /// callback never lowers it itself.
        /// </summary>
        public static void LoadSync()
        {
            CoroutineTaskManager.AddTask(FileControl.OnLoadTask(new CancellableSignal(() =>
            {
                return !IsOpened;
            }, null, 1),
            AssetPathControl.CARD_BOOK_CACHE_PATH,
            (List<string> array) =>
            {
                CardBook cardBook = CardBook;
                if (cardBook != null)
                {
                    IsNewMark = false;
                    cardBook.LoadSync(array, (bool isNewMark) =>
                    {
                        if (isNewMark)
                        {
                            IsNewMark = isNewMark;
                        }
                    });
                }
            }));
        }

        /// <summary>
        /// A null or empty list reports success without a network call. Null entries and provides
        /// with no new cards are skipped. Each provide is filtered only against the book, so a card
        /// present in two provides is included twice.
        /// </summary>
        public static void Regist(List<RecentProvide> provideList, Action<int> callback)
        {
            if (provideList == null || provideList.Count <= 0)
            {
                if (callback != null)
                {
                    callback(Constant.CODE_SUCCESS);
                }
                return;
            }
            List<Card> totalList = new List<Card>();
            for (int i = 0; i < provideList.Count; ++i)
            {
                RecentProvide provide = provideList[i];
                if (provide == null)
                {
                    continue;
                }
                List<Card> cardList = ExtractCardList(provide);
                if (cardList == null)
                {
                    continue;
                }
                totalList.AddRange(cardList);
            }
            Regist(totalList, callback);
        }

        /// <summary>
        /// A null provide counts as success with nothing sent.
        /// </summary>
        public static void Regist(RecentProvide provide, Action<int> callback)
        {
            if (provide == null)
            {
                if (callback != null)
                {
                    callback(Constant.CODE_SUCCESS);
                }
                return;
            }
            Regist(ExtractCardList(provide), callback);
        }

        /// <summary>
        /// A null card, or one already in the book, reports success without contacting the server.
        /// </summary>
        public static void Regist(Card card, Action<int> callback)
        {
            if (card == null || CardBook.IsContains(card))
            {
                if (callback != null)
                {
                    callback(Constant.CODE_SUCCESS);
                }
                return;
            }
            List<Card> cardList = new List<Card>();
            cardList.Add(card);
            Regist(cardList, callback);
        }

        /// <summary>
        /// A null id list is treated as nothing to register and reported as success. On server
        /// success, the mark is set and the same cardList is added as slots before the callback
        /// gets CODE_SUCCESS; on failure, handle.code is passed on.
        /// </summary>
        static void Regist(List<Card> cardList, Action<int> callback)
        {
            List<long> list = CardExtension.GetObjectIdList(cardList);
            if (list == null)
            {
                if (callback != null)
                {
                    callback(Constant.CODE_SUCCESS);
                }
                return;
            }
            CardBookCommand.regist(
                (Network.Client.NetworkHandler handle) =>
                {
                    if (handle.isSucceed)
                    {
                        IsNewMark = true;
                        CardBook.AddSlot(cardList);
                        if (callback != null)
                        {
                            callback(Constant.CODE_SUCCESS);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(handle.code);
                    }
                },
                list);
        }


        /// <summary>
        /// On success the parsed book always goes to the callback, but it replaces the open book
        /// only when targetObjectId equals the user's own ObjectId.
        /// </summary>
        public static void GetList(long targetObjectId, Action<int, CardBook> callback)
        {
            CardBookCommand.getList((Network.Client.NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    CardBook cardBook = Create(handle.response.result);

                    if (UserControl.ObjectId == targetObjectId)
                    {
                        Open(cardBook);
                    }

                    if (callback != null)
                    {
                        callback(Constant.CODE_SUCCESS, cardBook);
                    }
                }
                else if (callback != null)
                {
                    callback(handle.code, null);
                }
            },
            targetObjectId);
        }

        /// <summary>
        /// Fails with CODE_FAIL when no book is open. The book captured here supplies RewardCode
        /// and is the one advanced with NextData, even if another book is opened while the request
        /// is pending.
        /// </summary>
        public static void GetReward(Action<int> callback)
        {
            CardBook cardBook = CardBook;
            if (cardBook == null)
            {
                if (callback != null)
                {
                    callback(Constant.CODE_FAIL);
                }
                return;
            }

            CardBookCommand.getReward((Network.Client.NetworkHandler handle, List<RecentProvide> list) =>
            {
                if (handle.isSucceed)
                {
                    Regist(
                        list,
                        (int responseCode) =>
                        {
                            if (responseCode == Constant.CODE_SUCCESS)
                            {
                                cardBook.NextData();
                                ProvideControl.Clear();
                                ProvideControl.AddRewards(list, "all");
                                TrackingBusinessControl.SendProvideList(list, "Normal", "CardAlbum", "CardAlbum");
                            }

                            if (callback != null)
                            {
                                callback(responseCode);
                            }
                        });
                }
                else if (callback != null)
                {
                    callback(handle.code);
                }
            },
            cardBook.RewardCode);
        }

    }
}

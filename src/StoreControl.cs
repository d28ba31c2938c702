/*
 * Runs the in-game store: it tracks whether a store session is open, filters and counts
 * condition-store items, runs real-money purchases through SSP, and sends currency purchases
 * through StoreCommand. Open starts a session by creating fresh purchase-count maps and bumping a
 * generation counter; Close drops those maps, the buy-condition set and the SKU-to-API table. The
 * count maps are refilled by GetBuyCount and GetConditionStoreBuyCount and read by the Find
 * methods and the condition-item checks. A real-money purchase goes through a begin request, the
 * platform purchase, and a server receipt check. Granted items and events are buffered in static
 * lists until the result callback receives them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ext.Async;
using Ext.String;
using Ext.Unity3D;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;

namespace Quaretra
{
    public class StoreControl
    {
        /// <summary>
        /// Public timeout setting for product reads. StartReadProductInfos takes its own timeout
        /// argument, so this value has an effect only where a caller passes it in.
        /// </summary>
        public static int ReadProductTimeout = 20;

        public static StoreScene.TYPE TabType { get; private set; }
        public static bool IsOpened { get; private set; }
        /// <summary>
        /// Store-item code mapped to the purchase count from GetBuyCount. It is null whenever no
        /// session is open, so readers go through FindCount, which checks IsOpened first.
        /// </summary>
        public static Dictionary<short, long> CountMap { get; private set; }
        /// <summary>
        /// Condition-store item code mapped to the purchase count from GetConditionStoreBuyCount.
        /// It is null outside a session. CheckConditionStoreItem reads it through
        /// FindConditionCount to enforce purchase limits.
        /// </summary>
        public static Dictionary<short, long> ConditionCountMap { get; private set; }
        /// <summary>
        /// Set of condition-item codes, with each code stored as both key and value. It is created
        /// lazily by AddBuyConditionItemMap and set to null by Close. Membership lets an item stay
        /// visible at exactly its purchase limit.
        /// </summary>
        public static Dictionary<short, short> BuyConditionItemMap { get; private set; }
        public static bool IsNewMark
        {
            get
            {
                return RecommendStoreDataWrapper.IsNewMark;
            }
        }

        public static void CheckNewMark()
        {
            RecommendStoreDataWrapper.CheckNewMark();
        }

        /// <summary>
        /// Counts Open calls. An async product read captures this value and cancels itself once it
        /// changes. Close does not change it, so a pending read is cancelled only by the next Open.
        /// </summary>
        private static int Generation = 0;

        /// <summary>
        /// True when the current local calendar date differs from the stored
        /// CheckConditionStoreTime date. Year, month and day are each compared, so the same
        /// day-of-month in another month still counts as a new day.
        /// </summary>
        public static bool IsAvailableConditionStore
        {
            get
            {
                var now = DateTime.Now;
                if (now.Day != CheckConditionStoreTime.Day) { return true; }
                if (now.Month != CheckConditionStoreTime.Month) { return true; }
                if (now.Year != CheckConditionStoreTime.Year) { return true; }
                return false;
            }
        }
        /// <summary>
        /// Persists a timestamp in PlayerPrefs as a Unix-millisecond string. Reads convert it back,
        /// with "-1" passed as the default when the key was never written.
        /// </summary>
        public static DateTime CheckConditionStoreTime
        {
            get
            {
                return Ext.TimeExtension.MsStringToDateTime(PlayerPrefs.GetString("juiityebnhz", "-1"));
            }
            set
            {
                PlayerPrefs.SetString("juiityebnhz", Ext.TimeExtension.DateTimeToUnixTimeMsString(value));
            }
        }

        //---- commom interface start ---- 

        public static void SetStoreTabType(StoreScene.TYPE type)
        {
            TabType = type;
        }

        /// <summary>
        /// Calls Close first so any earlier session's maps and API table are released before new
        /// empty count maps are made. BuyConditionItemMap is not recreated here; it appears lazily
        /// on the first AddBuyConditionItemMap.
        /// </summary>
        public static void Open()
        {
            Close();
            IsOpened = true;
            CountMap = new Dictionary<short, long>();
            ConditionCountMap = new Dictionary<short, long>();
            ++Generation;
        }

        public static void Close()
        {
            // Guarded by IsOpened, so a second Close, or a Close before any Open, does nothing.
            // This also means ClearApiInfo runs only while a session is open.
            if (StoreControl.IsOpened)
            {
                StoreControl.IsOpened = false;
                StoreControl.CountMap = null;
                StoreControl.ConditionCountMap = null;
                StoreControl.BuyConditionItemMap = null;
                ClearApiInfo();
            }
        }

        public static void AddBuyConditionItemMap(short code)
        {
            if (BuyConditionItemMap == null)
            {
                BuyConditionItemMap = new Dictionary<short, short>();
            }

            // A duplicate code is ignored instead of being passed to Dictionary.Add, which would
            // throw.
            if (!BuyConditionItemMap.ContainsKey(code))
            {
                BuyConditionItemMap.Add(code, code);
            }
        }

        public static void ClearBuyConditionItemMap()
        {
            // Empties the set but keeps the instance. Close is the step that sets it back to null.
            if (BuyConditionItemMap != null)
            {
                BuyConditionItemMap.Clear();
            }
        }

        public static bool IsBuyConditionItem(short code)
        {
            // A null map, meaning nothing was added since the last Close, is treated as "not a
            // buy-condition item".
            if (BuyConditionItemMap == null)
            {
                return false;
            }
            if (BuyConditionItemMap.ContainsKey(code))
            {
                return true;
            }
            return false;
        }




        //---- conditions and specialstore start ---- 

        public static List<ConditionStoreDataWrapper.Data> GetConditionStoreItemList()
        {
            // Returns null when the condition-store data is not opened, but an empty list when it
            // is opened and nothing qualifies. Callers must handle both cases.
            if (!ConditionStoreDataWrapper.IsOpened) { return null; }

            ConditionStoreDataWrapper.UpdateDisplayList();

            // Picks the one display location allowed for this scene. In the Lobby it is
            // TutorialLobby only during the first tutorial lobby, otherwise None. In Result it is
            // Result. Every other scene also gets None.
            PrintSight sight = PrintSight.None;
            switch (SceneControl.SceneId)
            {
                case SceneControl.SCENE_TYPE.Lobby: sight = (TutorialControl.isTutorialFisrtLobby) ? PrintSight.TutorialLobby : PrintSight.None;
                    break;
                case SceneControl.SCENE_TYPE.Result: sight = PrintSight.Result;
                    break;
                default:
                    break;
            }

            List<ConditionStoreDataWrapper.Data> itemList = new List<ConditionStoreDataWrapper.Data>();
            {
                var itemLength = ConditionStoreDataWrapper.DisplayList.Count;
                for (int i = 0; i < itemLength; ++i)
                {
                    var item = ConditionStoreDataWrapper.DisplayList[i];
                    // An item is kept only if its PrintSight exactly matches the chosen sight and
                    // it passes every rule in CheckConditionStoreItem.
                    if ((item.PrintSight == sight) && CheckConditionStoreItem(item))
                    {
                        itemList.Add(item);
                    }
                }
            }

            // Orders by PrintSight, then ActionType, then Code, ascending. Every kept item shares
            // one sight, so in practice the order is by ActionType and then by Code.
            itemList.Sort((l, r) =>
            {
                if (l.PrintSight > r.PrintSight) { return 1; }
                if (l.PrintSight < r.PrintSight) { return -1; }

                if (l.ActionType > r.ActionType) { return 1; }
                if (l.ActionType < r.ActionType) { return -1; }

                if (l.Code > r.Code) { return 1; }
                if (l.Code < r.Code) { return -1; }

                return 0;
            } );

            return itemList;
        }

        public static void SetCardLevelConditionItem(int maxLevel)
        {
            // Raises the ActionCount of each CardLevel item to maxLevel when maxLevel is higher,
            // and never lowers it. With ActionCount 3, a maxLevel of 5 sets it to 5, while a
            // maxLevel of 2 leaves it at 3.
            if (!ConditionStoreDataWrapper.IsOpened) { return; }

            var itemLength = ConditionStoreDataWrapper.DisplayList.Count;
            for (int i = 0; i < itemLength; ++i)
            {
                var item = ConditionStoreDataWrapper.DisplayList[i];

                if (item.ActionType != ActionType.CardLevel) { continue; }
                if (maxLevel <= item.ActionCount) { continue; }

                item.ActionCount = maxLevel;
            }
        }

        /// <summary>
        /// Applies each visibility rule in turn and returns false at the first one that fails. A
        /// zero MaxDayCount, MaxActionCount (for the counted action types), LimitedDay or
        /// LimitedCount turns that rule off.
        /// </summary>
        private static bool CheckConditionStoreItem(ConditionStoreDataWrapper.Data data)
        {
            if (0 != data.MaxDayCount)
            {
                // Hides the item once today's DayCount reaches MaxDayCount. For example, with a
                // limit of 2, a DayCount of 2 hides it.
                if (data.DayCount >= data.MaxDayCount)
                {
                    return false;
                }
            }

            switch(data.ActionType)
            {
                case ActionType.Entry:
                case ActionType.GameOver:
                case ActionType.GameClear:
                case ActionType.CardLevel:
                    // For these action types the item appears only after ActionCount has reached
                    // MaxActionCount. With a threshold of 3, counts 0 to 2 hide it and 3 or more
                    // show it.
                    if (0 != data.MaxActionCount)
                    {
                        if (data.ActionCount < data.MaxActionCount)
                        {
                            return false;
                        }
                    }
                    break;

                case ActionType.StarLevel:
                    // StarLevel items compare the player level, not ActionCount, against
                    // MaxActionCount. This check runs even when MaxActionCount is 0, in which case
                    // any non-negative level passes.
                    if (UserControl.Level < data.MaxActionCount)
                    {
                        return false;
                    }
                    break;
            }

            if (0 != data.LimitedDay)
            {
                // LimitedDay　利用時間切れチェック
                long remainTime = TimeControl.CurrentTimeMs - UserControl.CreatedAt;
                // Account age in days is the current time minus UserControl.CreatedAt. With
                // LimitedDay 7 and an age of 8.2 days, 7 < 8.2 is true and the item is hidden. At
                // exactly 7.0 days it still shows.
                if (data.LimitedDay < TimeSpan.FromMilliseconds(remainTime).TotalDays)
                {
                    return false;
                }
            }

            if (0 != data.LimitedCount)
            {
                var count = FindConditionCount(data.Code);
                // Items in the buy-condition set stay visible at exactly the limit and are hidden
                // only above it. Other items are hidden once the count reaches the limit. With
                // LimitedCount 1 and one purchase, a normal item hides, while a buy-condition item
                // still shows because 1 > 1 is false.
                if (IsBuyConditionItem(data.Code))
                {
                    if (count > data.LimitedCount)
                    {
                        return false;
                    }
                }
                else
                {
                    if (count >= data.LimitedCount)
                    {
                        return false;
                    }
                }
            }

            // When IsLimited is false, any recorded purchase of the code hides the item, whatever
            // LimitedCount says.
            if (!data.IsLimited)
            {
                var count = FindConditionCount(data.Code);
                if (count > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds one to ActionCount for every displayed item with the given action type.
        /// PrintSight.None acts as a wildcard over all sights; any other sight restricts matching
        /// to items with that sight.
        /// </summary>
        public static void ConditionIncrease(PrintSight sight, ActionType actionType)
        {
            if (!ConditionStoreDataWrapper.IsOpened) { return; }

            DateTime today = TimeControl.CurrentTime;

            var itemLength = ConditionStoreDataWrapper.DisplayList.Count;
            for (int i = 0; i < itemLength; ++i)
            {
                var item = ConditionStoreDataWrapper.DisplayList[i];
                if (sight == PrintSight.None)
                {
                    if (item != null && item.ActionType == actionType)
                    {
                        int curDay = item.OpenTime.Day;
                        // The daily reset compares only the day-of-month of OpenTime with today's.
                        // For example, OpenTime on the 3rd and today the 4th resets ActionCount
                        // and DayCount to 0 and stamps OpenTime, and the count then becomes 1.
                        if (today.Day != curDay)
                        {
                            item.OpenTime = today;
                            item.ActionCount = 0;
                            item.DayCount = 0;
                        }

                        ++item.ActionCount;
                    }
                }
                else
                {
                    if (item != null && item.PrintSight == sight && item.ActionType == actionType)
                    {
                        int curDay = item.OpenTime.Day;
                        if (today.Day != curDay)
                        {
                            item.OpenTime = today;
                            item.ActionCount = 0;
                            item.DayCount = 0;
                        }

                        ++item.ActionCount;
                    }
                }
            }
        }



        //---- card buy store start ---- 

        public static long FindCount(short code)
        {
            // The IsOpened check comes first so the lookup never touches CountMap while it is
            // null. Unknown codes and a closed store both give 0.
            long count = 0;
            if (IsOpened && CountMap.TryGetValue(code, out count))
            {
                return count;
            }
            return 0;
        }




        //---- recommnd store start ---- 

        public static long FindConditionCount(short code)
        {
            // Same rules as FindCount, applied to ConditionCountMap. It gives 0 both for a code
            // never bought and for a closed store.
            long count = 0;
            if (IsOpened && ConditionCountMap.TryGetValue(code, out count))
            {
                return count;
            }
            return 0;
        }

        public static bool FindConditionData(short code)
        {
            // Reports whether the server returned an entry for the code, even one whose count is
            // 0. It does not check whether the count is positive.
            long count = 0;
            if (IsOpened && ConditionCountMap.TryGetValue(code, out count))
            {
                return true;
            }
            return false;
        }




        //---- iap start ---- 

        public static bool IapEnabled
        {
            get
            {
                return SSP.IsAvailable;
            }
        }

        public static void PushSku(string sku)
        {
            // A null or empty SKU, or IAP being unavailable, makes this a silent no-op.
            if (string.IsNullOrEmpty(sku)) { return; }
            if (!IapEnabled) { return; }
            SSP.PushSku(sku);
        }
        
        public static void StartReadProductInfos(float timeout, Action callback)
        {
            // When IAP is unavailable, the callback runs right away and synchronously, so callers
            // continue as if the read had finished.
            if (!IapEnabled)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }


            // Cancel Condition
            var uiLifecycleGeneration = Generation;
            // The signal reports cancellation once Generation no longer equals the value captured
            // here, which happens after any later Open.
            var signal = new CancellableSignal(
                () => (uiLifecycleGeneration != Generation)
                );
            CoroutineTaskManager.AddTask(OnStartReadProductInfosTask(signal, timeout, callback));
        }

        /// <summary>
        /// Polls once per frame until the SSP read reports back. The caller's callback runs whether
        /// the read succeeded or threw. If the session generation changes first, the coroutine ends
        /// and the callback never runs.
        /// </summary>
        private static IEnumerator OnStartReadProductInfosTask(CancellableSignal signal, float timeout, Action callback)
        {
            // wait while onReaded was not called or canceled
            bool isWait = true;
            bool isSucceed = false;
            SSP.StartReadProductInfos(
                timeout,
                (isExcept) => 
                {
                    isWait = false;
                    isSucceed = !isExcept;
                });
            // Cancellation is checked only after a yield. If SSP calls back synchronously, the
            // loop is skipped and the callback runs without any cancellation check.
            while (isWait)
            {
                yield return null;

                // Cancel
                if (CancellableSignal.IsCanceled(signal))
                {
                    yield break;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        public static void GetLocalizedPriceString(string sku, double price, out string symbolText, out string priceText)
        {
            // When SSP has price info for the SKU, its currency symbol and localized amount are
            // used. Otherwise a locale string supplies the symbol and the given price is
            // comma-formatted.
            var priceInfo = SSP.GetPrice(sku);
            if (priceInfo != null)
            {
                symbolText = priceInfo.Symbol;
                priceText = priceInfo.LocalizedAmount;
            }
            else
            {
                symbolText = LocaleControl.GetString(62503013);
                priceText = price.ToCommaSeparatedStringR();
            }
        }

        /// <summary>
        /// Purchase outcomes passed to OnPurchaseResultCallback. Ok is 0 and every failure is a
        /// distinct negative value, running from -21001 up to -20985.
        /// </summary>
        public enum IAP_RESULT : int
        {
            Ok = 0,
            Cancel = -21001,
            AlreadyReceived = -21000,
            NetworkExcept = -20999,
            InvalidPurchaseExcept = -20998,
            IapUnavailableExcept = -20997,
            IapStoreFailedExcept = -20996,
            IapAppleExcept_BadJson = -20995,
            IapAppleExcept_BadData = -20994,
            IapAppleExcept_InvalidReceipt = -20993,
            IapAppleExcept_InvalidSharedSecretKey = -20992,
            IapAppleExcept_InvalidReceiveServer = -20991,
            IapAppleExcept_Subscription = -20990,
            IapGoogleExcept_GoogleIabV3AlreadyOwned = -20989,
            NotImplementedExcept = -20988,
            ApiNotImplementedExcept = -20987,
            ExceededNumberOfPurchases = -20986,
            Except = -20985,
        }
        public delegate void OnPurchaseResultCallback(IAP_RESULT result, int responseCode, List<RecentProvide> provideList, short[] events, string transactionId, string skuDetail, string purchaseData, string dataSignature);

        /// <summary>
        /// Granted items gathered across the server check callbacks of one purchase flow. They are
        /// cleared when a flow starts and handed off in IAP_Close.
        /// </summary>
        private static List<RecentProvide> keepProvideList = new List<RecentProvide>();
        private static List<short> keepEventList = new List<short>();


        /// <summary>
        /// Copies both buffers before clearing them, so the callback gets its own list and array,
        /// and later flows do not change what it received.
        /// </summary>
        private static void IAP_Close(IAP_RESULT ret, int responseCode, string transactionId, string skuDetail, string purchaseData, string dataSignature, OnPurchaseResultCallback resultCallback)
        {
            var provideList = new List<RecentProvide>(keepProvideList);
            keepProvideList.Clear();
            var events = keepEventList.ToArray();
            keepEventList.Clear();
            
            if (resultCallback != null)
            {
                resultCallback(ret, responseCode, provideList, events, transactionId, skuDetail, purchaseData, dataSignature);
            }
        }

        /// <summary>
        /// Closes a flow that has no transaction, SKU detail, purchase data or signature, so those
        /// callback arguments are null.
        /// </summary>
        private static void IAP_Except(IAP_RESULT ret, int responseCode, OnPurchaseResultCallback resultCallback)
        {
            IAP_Close(ret, responseCode, null, null, null, null, resultCallback);
        }

        public delegate NetworkHandler BeginFunc(Action<NetworkHandler, long?> callback, short code, string clientVersion, Device device);
        public delegate NetworkHandler CheckFunc(Action<NetworkHandler, RecentProvideWithEvents> callback, long purchaseObjectID, string base64EncodedReceipt, Device device);

        /// <summary>
        /// The flow has three steps: a begin request gets a purchase object ID, the platform
        /// purchase runs, and SSP hands each receipt back for server verification through
        /// IAP_CallCheck. The final SSP result is mapped to IAP_RESULT and delivered with the
        /// buffered items.
        /// </summary>
        private static void IAP_StartPurchase(BeginFunc beginFunc, CheckFunc checkFunc, short code, string sku, OnPurchaseResultCallback resultCallback)
        {
            keepProvideList.Clear();
            keepEventList.Clear();

            IAP_CallBegin(beginFunc, code, (long? purchaseObjectId, int NetworkCode) =>
            {
                if (purchaseObjectId != null)
                {
                    // Stores the purchase object ID in PlayerPrefs under the SKU, so
                    // UpdateIncompleteTransaction can later verify an interrupted purchase of that
                    // SKU.
                    PlayerPrefs.SetString(sku, purchaseObjectId.ToString());
                    SSP.StartPurchase(sku, purchaseObjectId.ToString(), null,
                        (string sku_, byte[] receipt, object extraArgs, SSP.OnResponseFromGameServerCallback responseCallback) =>
                        {
                            IAP_CallCheck(checkFunc, (long)purchaseObjectId, receipt, (int responseCode, List<RecentProvide> provideList, short[] events) =>
                            {
                                if (provideList != null && 0 < provideList.Count)
                                {
                                    keepProvideList.AddRange(provideList);
                                }
                                if (events != null && 0 < events.Length)
                                {
                                    keepEventList.AddRange(events);
                                }

                                SSP.Response ret = IAP_ParseCheckCode(responseCode);
                                // Tells SSP how the server check went, using the mapped response
                                // and the raw code. SSP's final result then arrives at the
                                // completion lambda below.
                                responseCallback(ret, responseCode);
                            });
                        },
                        (result) =>
                        {
                            IAP_RESULT ret = IAP_ParseResultValue(result);
                            IAP_Close(ret, result.gameServerRespondeCode, result.transactionId, result.skuDetail, result.purchaseData, result.dataSignature, resultCallback);
                        });
                }
                else
                {
                    switch (NetworkCode)
                    {
                        // A begin failure with code -6011 is reported as
                        // ExceededNumberOfPurchases. Any other begin failure becomes the generic
                        // Except. Both pass -1 as the response code.
                        case -6011:
                            IAP_Except(IAP_RESULT.ExceededNumberOfPurchases, -1, resultCallback);
                            break;

                        default:
                            IAP_Except(IAP_RESULT.Except, -1, resultCallback);
                            break;
                    }
                }
            });
        }

        private static void IAP_CallBegin(BeginFunc beginFunc, short code, Action<long?, int> nextStep)
        {
            beginFunc((handle, purchaseObjectId) =>
            {
                // Continues only with a successful handle and an ID of 0 or more. A null ID also
                // fails here, because the lifted comparison -1 < null is false. Every failing code
                // reaches the default branch and passes a null ID onward.
                if (handle.isSucceed && -1 < purchaseObjectId)
                {
                    nextStep(purchaseObjectId, handle.code);
                }
                else
                {
                    switch (handle.code)
                    {
                        default:
                            nextStep(null, handle.code);
                            break;
                    }
                }
            }, code, VersionControl.VersionString, VersionControl.TargetDevice);
        }

        private static void IAP_CallCheck(CheckFunc checkFunc, long purchaseObjectId, byte[] receipt, Action<int, List<RecentProvide>, short[]> nextStep)
        {
            // The receipt bytes are sent to the check API as a Base64 string.
            String base64StringOfPurchaseData = Convert.ToBase64String(receipt);
                        
            checkFunc((handle, recentProvideWithEvents) =>
            {
                if (handle.isSucceed)
                {
                    // On success the handle code is passed on with the provided items and affected
                    // events. On failure both are passed as null, and the callers' null and length
                    // guards skip the buffering.
                    nextStep(handle.code, recentProvideWithEvents.recentProvidedList, recentProvideWithEvents.effectedEvent);
                }
                else
                {
                    nextStep(handle.code, null, null);
                }
            }, purchaseObjectId, base64StringOfPurchaseData, VersionControl.TargetDevice).setTimer(60);
        }

        /// <summary>
        /// Maps a server check code to an SSP response. Any value of 0 or more is Success. -6009 is
        /// DuplicateExcept, -6011 is ExceededNumberOfPurchases, and the listed -60xx codes are
        /// InvalidPurchaseExcept. Any other negative code is NetworkExcept, or
        /// InvalidPurchaseExcept when forceFinish is set.
        /// </summary>
        private static SSP.Response IAP_ParseCheckCode(int responseCode, bool forceFinish = false)
        {
            if (0 <= responseCode)
            {
                return SSP.Response.Success;
            }

            switch (responseCode)
            {
                case -6009:
                    return SSP.Response.DuplicateExcept;

                case -6011:
                    return SSP.Response.ExceededNumberOfPurchases;

                case -6030:
                case -6027:
                case -6026:
                case -6025:
                case -6024:
                case -6023:
                case -6019:
                    return SSP.Response.InvalidPurchaseExcept;

                default:
                    if (forceFinish)
                    {
                        return SSP.Response.InvalidPurchaseExcept;
                    }

                    return SSP.Response.NetworkExcept;
            }
        }

        /// <summary>
        /// Converts the final SSP result state into IAP_RESULT. Nested reasons refine system and
        /// verify failures. A verify reason not listed, or a state not listed, falls through to
        /// Except.
        /// </summary>
        private static IAP_RESULT IAP_ParseResultValue(SSP.Result result)
        {
            switch (result.state)
            {
                case SSP.ResultState.Success: return IAP_RESULT.Ok;
                case SSP.ResultState.Canceled: return IAP_RESULT.Cancel;
                case SSP.ResultState.Duplicated: return IAP_RESULT.AlreadyReceived;
                case SSP.ResultState.ExceededNumberOfPurchases: return IAP_RESULT.ExceededNumberOfPurchases;
                case SSP.ResultState.NetworkExcept: return IAP_RESULT.NetworkExcept;
                case SSP.ResultState.InvalidPurchaseExcept: return IAP_RESULT.InvalidPurchaseExcept;
                case SSP.ResultState.IapSystemExcept:
                    switch (result.iapSystemExceptReason)
                    {
                        case SSP.IapSystemExceptReason.Unavailable: return IAP_RESULT.IapUnavailableExcept;
                        case SSP.IapSystemExceptReason.StoreFailed: return IAP_RESULT.IapStoreFailedExcept;
                        case SSP.IapSystemExceptReason.VerifyFailed:
                            switch (result.verifyFailedReason)
                            {
                                case SSP.VerifyFailedReason.BadJson: return IAP_RESULT.IapAppleExcept_BadJson;
                                case SSP.VerifyFailedReason.BadData: return IAP_RESULT.IapAppleExcept_BadData;
                                case SSP.VerifyFailedReason.InvalidReceipt: return IAP_RESULT.IapAppleExcept_InvalidReceipt;
                                case SSP.VerifyFailedReason.InvalidSharedSecretKey: return IAP_RESULT.IapAppleExcept_InvalidSharedSecretKey;
                                case SSP.VerifyFailedReason.InvalidReceiveServer: return IAP_RESULT.IapAppleExcept_InvalidReceiveServer;
                                case SSP.VerifyFailedReason.Subscription: return IAP_RESULT.IapAppleExcept_Subscription;
                                case SSP.VerifyFailedReason.GoogleIabV3AlreadyOwned: return IAP_RESULT.IapGoogleExcept_GoogleIabV3AlreadyOwned;
                            }
                            break;

                        default: return IAP_RESULT.Except;
                    }
                    break;
            }

            return IAP_RESULT.Except;
        }



        /// <summary>
        /// Holds the item code and the begin and check request functions that PutApiInfo registers
        /// for one SKU.
        /// </summary>
        struct StoreApiInfo
        {
            public short code;
            public BeginFunc beginFunc;
            public CheckFunc checkFunc;
        }

        /// <summary>
        /// Maps a SKU to its API info for resuming incomplete purchases. Close empties it through
        /// ClearApiInfo, so entries must be registered again after each session is closed.
        /// </summary>
        static Dictionary<string, StoreApiInfo> apiInfo = new Dictionary<string, StoreApiInfo>();

        public static void PutApiInfo(string sku, short code, BeginFunc beginFunc, CheckFunc checkFunc)
        {
            // Dictionary.Add throws if the SKU is already registered, so each SKU can be put only
            // once between clears.
            apiInfo.Add(sku, new StoreApiInfo { code = code, beginFunc = beginFunc, checkFunc = checkFunc });
        }

        public static void ClearApiInfo()
        {
            apiInfo.Clear();
        }

        /// <summary>
        /// Resumes purchases that SSP reports as incomplete. Each SKU must already have API info
        /// from PutApiInfo, and a saved purchase object ID decides whether the receipt is checked
        /// with the server. Passing forceFinish turns unrecognized negative check codes into
        /// InvalidPurchaseExcept instead of NetworkExcept.
        /// </summary>
        public static void UpdateIncompleteTransaction(OnPurchaseResultCallback resultCallback, bool forceFinish = false)
        {
            keepProvideList.Clear();
            keepEventList.Clear();

            SSP.StartIncompletePurchase(null,
                (string sku_, byte[] receipt, object extraArgs, SSP.OnResponseFromGameServerCallback responseCallback) =>
                {
                    StoreApiInfo info;
                    // For a SKU with no registered API info, the flow is closed with
                    // ApiNotImplementedExcept, and SSP's response callback is not invoked for this
                    // receipt.
                    if (!apiInfo.TryGetValue(sku_, out info))
                    {
                        IAP_Except(IAP_RESULT.ApiNotImplementedExcept, 0, resultCallback);
                        return;
                    }

                    if (PlayerPrefs.HasKey(sku_))
                    {
                        // Reads back the ID that IAP_StartPurchase saved. long.Parse throws if the
                        // stored string is not a valid number.
                        long purchaseObjectId = long.Parse(PlayerPrefs.GetString(sku_));

                        IAP_CallCheck(info.checkFunc, purchaseObjectId, receipt, (int responseCode, List<RecentProvide> provideList, short[] events) =>
                        {
                            if (provideList != null && 0 < provideList.Count)
                            {
                                keepProvideList.AddRange(provideList);
                            }
                            if(events != null && 0 < events.Length)
                            {
                                keepEventList.AddRange(events);
                            }

                            // The saved ID is deleted once the server answers, whether or not the
                            // check succeeded, so the same SKU is not checked again with this ID.
                            PlayerPrefs.DeleteKey(sku_);
                            SSP.Response ret = IAP_ParseCheckCode(responseCode, forceFinish);
                            responseCallback(ret, responseCode);
                        });
                    }
                    else
                    {
                        // With no saved ID, the purchase is reported to SSP as successful without
                        // any server check.
                        int responseCode = NetworkException.SUCCESS;
                        SSP.Response ret = IAP_ParseCheckCode(responseCode, forceFinish);
                        responseCallback(ret, responseCode);
                    }
                },
                (result) =>
                {
                    // The final result always goes through IAP_Except, so transaction ID, SKU
                    // detail, purchase data and signature reach the callback as null even on
                    // success.
                    IAP_RESULT ret = IAP_ParseResultValue(result);
                    IAP_Except(ret, result.gameServerRespondeCode, resultCallback);
                },
                10, true);
        }




        //---- purchase start ---- 

        public static void BuyDiamond(DiamondStoreDataWrapper.Data data, OnPurchaseResultCallback callback)
        {
            // Diamond purchases and special condition-store purchases below share the real-money
            // flow. They differ only in the begin and check commands they pass.
            IAP_StartPurchase(StoreCommand.buyDiamondBegin, StoreCommand.buyDiamondCheck, data.Code, data.Sku, callback);
        }

        public static void BuySpecial(ConditionStoreDataWrapper.Data data, OnPurchaseResultCallback callback)
        {
            IAP_StartPurchase(StoreCommand.buyPopupStoreBegin, StoreCommand.buyPopupStoreCheck, data.Code, data.Sku, callback);
        }

        private delegate NetworkHandler buyFunc(Action<NetworkHandler, List<RecentProvide>> callback, short code);
        /// <summary>
        /// Checks the local balance first for diamond, rhythm-point and ruby payment types, and
        /// reports a code without sending any request if the balance is short. Other payment types
        /// skip this check. On server success the balance is deducted locally, the returned cards
        /// are registered, and the registration result code is passed to the callback.
        /// </summary>
        private static void Buy(buyFunc func, short code, int price, ItemCategory paymentType, Action<int, List<RecentProvide>> callback, float timer = 60)
        {
            if (paymentType == ItemCategory.PaidDiamond || paymentType == ItemCategory.FreeDiamond)
            {
                // For example, with 50 diamonds and a price of 100, the callback gets -6001 with a
                // null list and no request is made. Rhythm points give -6004 and rubies give -6035
                // in the same case.
                if (UserControl.Diamond < price)
                {
                    if (callback != null)
                    {
                        callback(-6001, null);
                    }
                    return;
                }
            }
            else if (paymentType == ItemCategory.PaidRhythmPoint || paymentType == ItemCategory.FreeRhythmPoint)
            {
                if (UserControl.RhythmPoint < price)
                {
                    if (callback != null)
                    {
                        callback(-6004, null);
                    }
                    return;
                }
            }
            else if (paymentType == ItemCategory.PaidRuby || paymentType == ItemCategory.FreeRuby)
            {
                if (UserControl.Ruby < price)
                {
                    if (callback != null)
                    {
                        callback(-6035, null);
                    }
                    return;
                }
            }

            func((handle, list) =>
            {
                if (handle.isSucceed)
                {
                    if (paymentType == ItemCategory.PaidDiamond || paymentType == ItemCategory.FreeDiamond)
                    {
                        UserControl.DecreaseDiamond(price);
                    }
                    else if (paymentType == ItemCategory.PaidRhythmPoint || paymentType == ItemCategory.FreeRhythmPoint)
                    {
                        UserControl.DecreaseRhythmPoint(price);
                        MissionControl.UseRhythmPoint(price);
                    }
                    else if (paymentType == ItemCategory.PaidRuby || paymentType == ItemCategory.FreeRuby)
                    {
                        UserControl.DecreaseRuby(price);
                    }

                    // The caller hears about the purchase only after card registration finishes,
                    // and gets the registration code, not the purchase handle code.
                    CardBookControl.Regist(list, (responseCode) =>
                    {
                        if (callback != null)
                        {
                            callback(responseCode, list);
                        }
                    });
                }
                else
                {
                    if (callback != null)
                    {
                        callback(handle.code, null);
                    }
                }
            }, code).setTimer(timer);
        }

        public static void BuyRhythmPoint(RhythmPointStoreDataWrapper.Data data, Action<int, List<RecentProvide>> callback)
        {
            // Rhythm points are paid for with diamonds, so the diamond balance is checked and
            // charged here.
            Buy(StoreCommand.buyRhythmPoint, data.Code, data.Price, ItemCategory.PaidDiamond, callback);
        }


        public static void BuyHeadphone(HeadphoneStoreDataWrapper.Data data, Action<int, List<RecentProvide>> callback)
        {
            Buy(StoreCommand.buyHeadphone, data.Code, data.Price, ItemCategory.PaidDiamond, callback);
        }

        public static void BuyRuby(RubyStoreDataWrapper.Data data, Action<int, List<RecentProvide>> callback)
        {
            Buy(StoreCommand.buyRubyItem, data.Code, data.Price, ItemCategory.PaidRuby, callback);
        }

        public static void BuyRecommend(RecommendStoreDataWrapper.Data data, Action<int, List<RecentProvide>> callback)
        {
            Buy(StoreCommand.buyRecommendItem, data.Code, data.Price, data.PaymentType, callback);
        }

        public static void BuyCardPack(CardStoreDataWrapper.Data data, Action<int, List<RecentProvide>> callback)
        {
            Buy(StoreCommand.buyCardPack, data.Code, data.Price, data.PaymentType, callback);
        }

        /// <summary>
        /// Bypasses Buy, so no balance is checked before sending. On success both the expand count
        /// and the max inventory count grow by Quantity plus BonusQuantity; for example 5 + 1
        /// raises each by 6. Diamonds are deducted locally, and the tracking events are sent.
        /// </summary>
        public static void BuyCardInvenExpand(CardInvenExpandStoreDataWrapper.Data data, Action<int> callback)
        {
            StoreCommand.buyInvenExpand((handle) =>
            {
                if (handle.isSucceed)
                {
                    int bonus = data.Quantity + data.BonusQuantity;
                    UserControl.CardInvenExpandCount += bonus;
                    UserControl.CardInvenMaxCount += bonus;

                    UserControl.DecreaseDiamond(data.Price);

                    TrackingBusinessControl.SendBuyInvenExpand("Buy", UserControl.CardInvenMaxCount);

                    TrackingControl.TrackEvent(
                        "01_economy",
                        "05_useDiamond",
                        data.EventCode, "CardInvenExpandStore", "Quantity",
                        data.Price,
                        data.AnalyticsData, data.Price, null, 0);
                }

                // The callback runs on both success and failure and gets the raw handle code.
                if (callback != null)
                {
                    callback(handle.code);
                }
            }).setTimer(60);
        }

        public static void GetPurchaseEvent(Action<int> callback)
        {
            StoreCommand.getPurchaseEvent((handle, list) =>
            {
                if (handle.isSucceed)
                {
                    // Writes the server-reported payment count into each matching diamond event
                    // entry. Codes with no local data are skipped.
                    foreach (var item in list)
                    {
                        var data = DiamondStoreEventDataWrapper.GetData(item.code);
                        if (data != null)
                        {
                            data.PaymentCount = item.count;
                        }
                    }

                    if (callback != null)
                    {
                        callback(NetworkException.SUCCESS);
                    }
                }
                else
                {
                    // Every failure code is reported as NETWORK_EXCEPTION.
                    switch (handle.code)
                    {
                        default:
                            if (callback != null)
                            {
                                callback(NetworkException.NETWORK_EXCEPTION);
                            }
                            return;
                    }
                }
            });
        }

        public static void GetBuyCount(Action<int> callback)
        {
            StoreCommand.getBuyCount((handle, list) =>
            {
                if (handle.isSucceed)
                {
                    // When the store is closed, CountMap is null, so the fetched counts are
                    // dropped but SUCCESS is still reported. Dictionary.Add throws if the server
                    // list repeats a code.
                    if (CountMap != null)
                    {
                        CountMap.Clear();
                        foreach (var item in list)
                        {
                            CountMap.Add(item.code, item.buyCount);
                        }
                    }

                    if (callback != null)
                    {
                        callback(NetworkException.SUCCESS);
                    }
                }
                else
                {
                    switch (handle.code)
                    {
                        default:
                            if (callback != null)
                            {
                                callback(NetworkException.NETWORK_EXCEPTION);
                            }
                            return;
                    }
                }
            });
        }

        public static void GetConditionStoreBuyCount(Action<int> callback)
        {
            StoreCommand.getConditionStoreBuyCount((handle, list) =>
            {
                if (handle.isSucceed)
                {
                    // Replaces ConditionCountMap wholesale under the same rules as GetBuyCount.
                    // Results are dropped when no session is open, and a repeated code throws.
                    if (ConditionCountMap != null)
                    {
                        ConditionCountMap.Clear();
                        foreach (var item in list)
                        {
                            ConditionCountMap.Add(item.code, item.buyCount);
                        }
                    }

                    if (callback != null)
                    {
                        callback(NetworkException.SUCCESS);
                    }
                }
                else
                {
                    switch (handle.code)
                    {
                        default:
                            if (callback != null)
                            {
                                callback(NetworkException.NETWORK_EXCEPTION);
                            }
                            return;
                    }
                }
            });
        }

        public static void IsAvailablePopupStore(List<ConditionStoreDataWrapper.Data> dataList, Action<int> callback)
        {
            // A null or empty list is reported as NETWORK_EXCEPTION without sending a request.
            if (dataList == null || dataList.Count <= 0)
            {
                if (callback != null)
                {
                    callback(NetworkException.NETWORK_EXCEPTION);
                }
                return;
            }

            // The codes are collected in the same order as dataList, so an index in the per-item
            // callback refers to the matching data entry.
            List<short> codeList = new List<short>();
            for (int i = 0; i < dataList.Count; ++i)
            {
                codeList.Add(dataList[i].Code);
            }

            Action<int, bool> singleAvailableCallback =
                (index, isAvailable) =>
                {
                    // Only marks items unavailable. An available result leaves IsAvailable
                    // unchanged, so an item marked false earlier stays false.
                    if (!isAvailable)
                    {
                        dataList[index].IsAvailable = false;
                    }
                };


            StoreCommand.isAvailablePopupStore(
                (handle) =>
            {
                if (handle.isSucceed)
                {
                    if (callback != null)
                    {
                        callback(NetworkException.SUCCESS);
                    }
                }
                else
                {
                    // All failure codes are reported as NETWORK_EXCEPTION. Success is reported
                    // after any per-item availability updates that the command performed.
                    switch (handle.code)
                    {
                        default:
                            if (callback != null)
                            {
                                callback(NetworkException.NETWORK_EXCEPTION);
                            }
                            return;
                    }
                }
            }, codeList, singleAvailableCallback);
        }
    }
}

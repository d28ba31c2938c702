/*
 * Shows the condition store popup with the products returned by StoreControl, handling detail
 * views, purchases and the option to check today. OnOpen closes right away when the store is
 * unavailable or the list is empty. Otherwise it preloads the product images, tracks an open event
 * per product, and builds the popup with callbacks that look up the shared products list by index.
 * OnUpdate refreshes each cell's countdown and reloads the list when a timer runs out, so the
 * products can change while the popup is open. On close, each product's DayCount is incremented,
 * the today check is saved if set, and the bought-item map is cleared before the presenter closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaretra.Network.Model.Entity;
using Ext;

namespace Quaretra
{
    // コンディションストア ポップアップControl
    public class ConditionStorePresenter : IPresenter
    {
        //はじめから今日をチェックせず閉じるためのフラグ
        private bool isTodayCheck = false;
        
        /// <summary>
        /// Shared by every popup callback and indexed directly by cell index. It is replaced in
        /// OnOpen and whenever a countdown ends.
        /// </summary>
        private List<ConditionStoreDataWrapper.Data> products = new List<ConditionStoreDataWrapper.Data>();

        protected override void OnOpen()
        {
            if(false == StoreControl.IsAvailableConditionStore)
            {
                Close(true);
                return;
            }

            var items = StoreControl.GetConditionStoreItemList();
            // Assigned before the null and empty check, so a null or empty list is stored just
            // before the presenter closes.
            products = items;
            if (null == items || items.Count <= 0)
            {
                Close(true);
                return;
            }

            OpenConditionStorePopup(() =>
            {
                Close(true);
            });
        }

        /// <summary>
        /// Builds one cell from products[index] without a bounds check. It returns null when the
        /// list is empty, and a null product yields a default item param.
        /// </summary>
        private ConditionStoreCellView.Param GetSpecialParams(int index)
        {
            int itemCount = products.Count;
            if (itemCount <= 0) return null;

            ConditionStoreCellView.Param param = new ConditionStoreCellView.Param();
            ConditionStoreItem.Param itemParam = new ConditionStoreItem.Param();

            var product = products[index];
            if (null != product)
            {
                ConditionStoreItem.Param displayData = new ConditionStoreItem.Param();
                displayData.imagePath = product.ProductImagePath;

                // A LimitedCount of 0 means unlimited: no count label and never sold out.
                // Otherwise the label shows bought over limit; for example, 2 bought with a limit
                // of 3 shows "2 / 3", and 3 of 3 marks the item sold out.
                if (product.LimitedCount != 0)
                {
                    long amount = StoreControl.FindConditionCount(product.Code);
                    displayData.count = string.Format("{0} / {1}", amount, product.LimitedCount);
                    displayData.isSoldOut = false;
                    if (amount >= product.LimitedCount)
                        displayData.isSoldOut = true;
                    else
                        displayData.isSoldOut = false;

                    displayData.isCouting = true;
                }
                else
                {
                    displayData.isCouting = false;
                    displayData.isSoldOut = false;
                }

                // An item is marked time-limited either by its flag or by a per-user day limit.
                displayData.isTimeLimit = (product.IsTimeLimit || 0 < product.LimitedDay);

                // The localized price and currency symbol are written directly into the display
                // fields.
                StoreControl.GetLocalizedPriceString(product.Sku, product.Price, out displayData.priceSymbol, out displayData.price);

                itemParam = displayData;
            }

            param.itemParam = itemParam;
            param.isSoldout = itemParam.isSoldOut ? true : false;
            return param;
        }

        /// <summary>
        /// Called for each visible cell on update. Indexes past the end of the list are skipped,
        /// which can happen after a reload shrinks it.
        /// </summary>
        private void OnUpdate(ConditionStorePopup popup, ConditionStoreCellView view, int index)
        {
            var serverTime = TimeControl.CurrentTime;

            var itemList = products;
            if(index < itemList.Count)
            {
                var product = itemList[index];
                if(null != product)
                {
                    TimeSpan span;
                    // With a day limit, the end time is account creation plus LimitedDay days. If
                    // the product is also time-limited and its display term ends no later than
                    // that, the term end is used instead. For example, creation on day 1 with
                    // LimitedDay 7 gives day 8, but a time-limited term ending on day 5 makes the
                    // timer count down to day 5.
                    if (0 < product.LimitedDay)
                    {
                        var endAt = UserControl.CreatedAt.MsToDateTime().AddDays(product.LimitedDay);
                        if (false == product.IsTimeLimit || endAt < product.DisplayTerm.EndAt)
                        {
                            span = endAt - serverTime;
                        }
                        else
                        {
                            span = product.DisplayTerm.EndAt - serverTime;
                        }
                    }
                    else
                    {
                        span = product.DisplayTerm.EndAt - serverTime;
                    }

                    string timerText = string.Empty;
                    // Formats the remaining time as days, hours, minutes and seconds, two digits
                    // each; 1 day, 2 hours, 3 minutes and 4 seconds shows "01:02:03:04".
                    timerText = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", span.Days, span.Hours, span.Minutes, span.Seconds);
                    view.RefreshRemainingTime(timerText);


                    // When a countdown reaches zero, the display list is rebuilt, products is
                    // reloaded and the popup is refreshed. Later callbacks then index into the new
                    // list.
                    if (0 >= span.TotalSeconds)
                    {
                        ConditionStoreDataWrapper.UpdateDisplayList();
                        products = StoreControl.GetConditionStoreItemList();
                        popup.Refresh();
                        popup.ScrollViewRefresh();
                    }
                }
            }
        }

        private void OpenConditionStorePopup(Action callback)
        {
            // Each product's image is queued and an open event is tracked before the preload, one
            // event per product listed at opening.
            for (int i = 0; i < products.Count; ++i)
            {
                var dataSet = products[i];

                PreloadControl.AddDownloadPath("ConditionStore", dataSet.ProductImagePath);

                TrackingControl.TrackEvent("03_store", 
                    "07_popupStore",
                    null,
                    null, 
                    string.Format("{0}_Open", dataSet.AnalyticsData),
                    1,
                    null);
            }

            LoadingIndicator.Active();
            PreloadControl.PreloadTexture("ConditionStore", () =>
            {
                LoadingIndicator.Complete();

                ConditionStorePopup.Param param = new ConditionStorePopup.Param();
                // All popup strings are looked up with LocaleControl.LanguageBuiltInType as the
                // language argument.
                param.title = LocaleControl.GetString(6046, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                param.messages = new string[] {
                    LocaleControl.GetString(6046, LocaleControl.LanguageBuiltInType, LocaleType.Message),
                    LocaleControl.GetString(6046, LocaleControl.LanguageBuiltInType, LocaleType.Message, 1)
                };
                param.itemCount = () =>
                {
                    return products.Count;
                };
                param.itemUpdateCallback = OnUpdate;
                param.getItemDataCallback = (ConditionStoreCellView view, int index) =>
                {
                    return GetSpecialParams(index);
                };
                param.detailClickedCallback = (ConditionStorePopup storePopup, int index) =>
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

                    // The detail text is fetched by product code from ConditionStoreDataWrapper.
                    // The store popup is hidden while the detail popup is open and shown again
                    // when it closes.
                    var product = ConditionStoreDataWrapper.GetData(products[index].Code);
                    storePopup.Hide();
                    ViewControl.OpenStoreDetailPopup(product.DetailDescription, () =>
                    {
                        storePopup.Show();
                    });
                };
                param.buyClickedCallback = (ConditionStorePopup storePopup, int index) =>
                {
                    Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

                    var product = products[index];
                    LoadingIndicator.Active();
                    StoreControl.BuySpecial(product, (StoreControl.IAP_RESULT result, int responseCode, List<RecentProvide> provideList, short[] events, string transactionId, string skuDetail, string purchaseData, string dataSignature) =>
                    {
                        LoadingIndicator.Complete();
                        if (result == StoreControl.IAP_RESULT.Ok)
                        {
                            TrackingBusinessControl.SendProvideList(provideList,
                                "Event",
                                "PopupStore",
                                product.AnalyticsData);

                            TrackingControl.TrackEvent("03_store", 
                                "07_popupStore", 
                                null, 
                                null, 
                                string.Format("{0}_Buy", product.AnalyticsData), 
                                1, 
                                null);
                            TrackingControl.TrackPurchase(product.Sku, product.AnalyticsData, product.CurrencyCode, product.Price, product.Quantity, transactionId, skuDetail, purchaseData, dataSignature);

                            // Adds one to the local purchase count for this product, starting from
                            // 0 if the product has no entry yet. GetSpecialParams reads this count
                            // for the "n / limit" label and the sold-out state on the following
                            // refresh.
                            if (StoreControl.ConditionCountMap.ContainsKey(product.Code))
                            {
                                StoreControl.ConditionCountMap[product.Code]++;
                            }
                            else
                            {
                                StoreControl.ConditionCountMap.Add(product.Code, 0);
                                StoreControl.ConditionCountMap[product.Code]++;
                            }

                            StoreControl.AddBuyConditionItemMap(product.Code);
                            storePopup.Refresh();
                        }
                        
                        // Runs for every result, not only success, so failed purchases also go
                        // through the result popup.
                        DoBuyIAPResult(storePopup, result, responseCode, provideList);
                    });
                };
                Popup.Open("Popup_Store_Condition", param,
                (Popup pop, Popup.Result btn) =>
                {
                    //Set open Day.
                    for (int i = 0; i < products.Count; ++i)
                    {
                        // Every product in the list at close has its DayCount incremented.
                        products[i].DayCount++;
                    }

                    if (isTodayCheck)
                    {
                        // Saves today's local date at midnight, and only when the last Today event
                        // before closing was true.
                        StoreControl.CheckConditionStoreTime = System.DateTime.Now.Date;
                    }

                    StoreControl.ClearBuyConditionItemMap();

                    if (null != callback)
                    { 
                        callback();
                    }
                },
                (Popup popup) =>
                {
                    // The Today event carries a bool argument, which OnToday stores. The last
                    // value received before close decides whether the date is saved.
                    popup.BindEvent<ConditionStorePopup.EVENT>(ConditionStorePopup.EVENT.Today, (int key, object arg) =>
                    {
                        OnToday(popup as ConditionStorePopup, (bool)arg);
                    });
                });
            });
        }

        private void OnToday(ConditionStorePopup popup, bool isTodayCheck)
        {
            this.isTodayCheck = isTodayCheck;
        }
        
        /// <summary>
        /// Hides the store popup, plays the purchase-done presentation for the provided items, then
        /// opens the result popup for the given result and code. The store popup is shown again
        /// when that result popup is dismissed.
        /// </summary>
        private void DoBuyIAPResult(Popup popup, StoreControl.IAP_RESULT result, int responseCode, List<RecentProvide> provideList)
        {
            popup.Hide();
            ViewControl.PlayPurchaseDonePopup(provideList, () =>
            {
                ViewControl.OpenInAppPurchaseResultPopup(result, responseCode, ()=> 
                {
                    popup.Show();   
                });
            });
        }
    }
}

/*
 * Asks the user to confirm a store purchase by showing one of six store item views. OnBuild hides
 * every view, then fills the view matching Param.type with the item path and price and activates
 * it. Only the recommended item also links its detail button to the Param's callback.
 */
using Ext.Unity3D.Cdn;
using Mina.Wrapper;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class StoreBuyPopup : MessagePopup
    {
        public enum TYPE
        {
            Recommend,
            Diamond,
            Ruby,
            RhythmPoint,
            CardPack,
            Headphone
        }

        #region SubClass
        public class Param : MessagePopup.Param
        {
            public int messageHeight;
            public TYPE type;
            public WWWFile.DownloadPath itemPath;
            public string price;
            /// <summary>
            /// Defaults to empty; only the Diamond case passes it on.
            /// </summary>
            public string priceSymbol = string.Empty;
            public string description = string.Empty;

            /// <summary>
            /// Called with this popup when the recommended item's Detail event fires.
            /// </summary>
            public Action<StoreBuyPopup> detailClickedCallback;
        }
        #endregion

        #region var
        [SerializeField]
        private RecommendStoreItem recommendStoreItem;

        [SerializeField]
        private DiamondStoreItem diamondStoreItem;

        [SerializeField]
        private StoreItem rubyStoreItem;

        [SerializeField]
        private StoreItem rhythmPointStoreItem;

        [SerializeField]
        private StoreItem cardPackStoreItem;

        [SerializeField]
        private StoreItem headphoneStoreItem;

        [SerializeField]
        private Vector2 basicMessagePos;

        [SerializeField]
        private Vector2 descriptionMessagePos;

        [SerializeField]
        private Vector2 basicItemPos;

        [SerializeField]
        private Vector2 descriptionItemPos;
        #endregion var

        protected override void OnBuild()
        {
            base.OnBuild();
            Param p = (Param)paramBuffer;

            // All six are hidden first, so only the view for the current type remains visible; a
            // type without a case leaves none shown.
            recommendStoreItem.Inactive();
            diamondStoreItem.Inactive();
            rubyStoreItem.Inactive();
            rhythmPointStoreItem.Inactive();
            cardPackStoreItem.Inactive();
            headphoneStoreItem.Inactive();

            switch (p.type)
            {
                case TYPE.Recommend:
                    RecommendStoreItem.Param recommendParam = new RecommendStoreItem.Param();
                    recommendParam.itemPath = p.itemPath;
                    recommendParam.price = p.price;
                    recommendParam.igonre = true;
 
                    recommendStoreItem.Active();
                    recommendStoreItem.Refresh(recommendParam);

                    // The callback is read from p when the event fires, so a null callback at that
                    // moment does nothing.
                    recommendStoreItem.BindEvent<RecommendStoreItem.EVENT>(RecommendStoreItem.EVENT.Detail, (evt, arg) =>
                    {
                        if (p.detailClickedCallback != null)
                        {
                            p.detailClickedCallback(this);
                        }
                    });
                    break;
                case TYPE.Diamond:
                    DiamondStoreItem.Param diamondParam = new DiamondStoreItem.Param();
                    diamondParam.itemPath = p.itemPath;
                    diamondParam.price = p.price;
                    diamondParam.priceSymbol = p.priceSymbol;

                    diamondStoreItem.Active();
                    diamondStoreItem.Refresh(diamondParam);
                    break;
                case TYPE.Ruby:
                     // Starts from the item's own Param from GetParam, so every field other than
                     // path and price keeps whatever value it already holds; rhythm point, card
                     // pack and headphone follow the same pattern.
                     StoreItem.Param rubyParam = rubyStoreItem.GetParam();
                     rubyParam.itemPath = p.itemPath;
                     rubyParam.price = p.price;

                    rubyStoreItem.Active();
                    rubyStoreItem.Refresh(rubyParam);
                    break;
                case TYPE.RhythmPoint:
                     StoreItem.Param rhythmpointParam = rhythmPointStoreItem.GetParam();
                     rhythmpointParam.itemPath = p.itemPath;
                     rhythmpointParam.price = p.price;
                     rhythmPointStoreItem.Active();
                     rhythmPointStoreItem.Refresh(rhythmpointParam);
                    break;
                case TYPE.CardPack:
                     StoreItem.Param cardpackParam = cardPackStoreItem.GetParam();
                     cardpackParam.itemPath = p.itemPath;
                     cardpackParam.price = p.price;

                    cardPackStoreItem.Active();
                    cardPackStoreItem.Refresh(cardpackParam);
                    break;
                case TYPE.Headphone:
                     StoreItem.Param headphoneParam = headphoneStoreItem.GetParam();
                     headphoneParam.itemPath = p.itemPath;
                     headphoneParam.price = p.price;

                    headphoneStoreItem.Active();
                    headphoneStoreItem.Refresh(headphoneParam);
                    break;
            }
        }
    }
}

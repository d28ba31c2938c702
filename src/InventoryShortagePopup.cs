/*
 * Shows an inventory-shortage notice whose layout depends on Param.isExpansible. When true, OK
 * moves to x 105, the cancel button and price row appear, and the price is filled in. Otherwise OK
 * sits at x 0 and cancel and price are hidden. The message is set in both cases.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.String;
using Ext.Unity3D;

namespace Quaretra
{
    public class InventoryShortagePopup : Popup
    {
        public class Param : Popup.Param
        {
            public bool isExpansible;
            public int price;
            public string message;
        }

        [SerializeField]
        RectTransform priceBase;
        [SerializeField]
        Text price;

        [SerializeField]
        Text message;

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            if (p.isExpansible)
            {
                btnOk.CachedRectTransform.SetAnchoredPositionX(105.0f);
                BtnCancelVisible = true;
                priceBase.gameObject.SetActive(true);
                price.text = p.price.ToCommaSeparatedStringI();
            }
            else
            {
                btnOk.CachedRectTransform.SetAnchoredPositionX(0.0f);
                BtnCancelVisible = false;
                priceBase.gameObject.SetActive(false);
            }
            message.text = p.message;
        }

    }
}

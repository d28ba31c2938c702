/*
 * Shows an inventory expansion prompt: OnBuild copies the price, formatted by
 * ToCommaSeparatedStringI, and the message from Param into two Text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.String;

namespace Quaretra
{
    public class InventoryExpandPopup : Popup
    {
        public class Param : Popup.Param
        {
            public int price;
            public string message;
        }

        [SerializeField]
        Text price;

        [SerializeField]
        Text message;

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            price.text = p.price.ToCommaSeparatedStringI();
            message.text = p.message;
        }

    }
}

/*
 * Shows the user level-up popup. It plays the level-up sound, fills in the before and after status
 * views, and draws three Plus rows for the headphone, inventory and schedule increases. A positive
 * increase shows its icon and the formatted number at font size 20, and places the icon and number
 * as a centered pair. Zero or less hides the icon and shows "-" at font size 26.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Mina.Extension;
using Ext.String;
using Ext.Unity3D;
using Ext.Unity3D.UI;


namespace Quaretra
{
    public class UserLevelupPopup : Popup
    {
        [SerializeField] private UserLevelupStatusView before;
        [SerializeField] private UserLevelupStatusView after;

        [SerializeField] private Plus headphonePlus;
        [SerializeField] private Plus inventoryPlus;
        [SerializeField] private Plus schedulePlus;

        // --------------------------------------------------
        [Serializable]
        public struct Plus
        {
            public Image icon;
            public Text value;
        }

        public class Param : Popup.Param
        {
            public UserLevelupStatusView.Param beforeParam;
            public UserLevelupStatusView.Param afterParam;
            public int headphonePlus;
            public int inventoryPlus;
            public int schedulePlus;
        }
        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;

            PlaySound(SoundType.UserLevelup);

            // level up status
            before.Refresh(p.beforeParam);
            after.Refresh(p.afterParam);

            RefreshPlus(headphonePlus, p.headphonePlus);
            RefreshPlus(inventoryPlus, p.inventoryPlus);
            RefreshPlus(schedulePlus, p.schedulePlus);
        }

        /// <summary>
        /// Plus is passed by value, but its fields are component references, so the changes still
        /// reach the scene objects.
        /// </summary>
        private void RefreshPlus(Plus plus, int value)
        {
            if (0 < value)
            {
                plus.icon.gameObject.SetActive(true);

                plus.value.text = value.ToCommaSeparatedStringI(3);
                plus.value.fontSize = 20;
                plus.value.rectTransform.SetAnchoredPositionY(2);

                ResetIconPlusPosition(plus.icon, plus.value);
            }
            else
            {
                plus.icon.gameObject.SetActive(false);

                plus.value.text = "-";
                plus.value.fontSize = 26;
                // The dash is placed at a fixed offset instead of being centered with the hidden
                // icon.
                plus.value.rectTransform.SetAnchoredPositionXY(1f, 3f);
            }
        }

        public void ResetIconPlusPosition(Image icon, Text text)
        {
            // Runs the ContentSizeFitter's layout right away so the text rect matches the new
            // number before positions are calculated; otherwise the width from the previous text
            // would be used.
            var cfitter = text.GetComponent<ContentSizeFitter>();
            if (cfitter)
            {
                cfitter.SetLayoutHorizontal();
                cfitter.SetLayoutVertical();
            }

            // The returned posA and posB become the local x positions of the icon and the text.
            var resultpos = icon.rectTransform.CalculateCenterLeftRight(text.rectTransform, 2f);
            icon.rectTransform.SetLocalPositionX(resultpos.posA);
            text.rectTransform.SetLocalPositionX(resultpos.posB);
        }
    }
}

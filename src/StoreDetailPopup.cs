/*
 * Sizes a scrollable detail text. OnBuild sets the scroll content height to startPosition plus the
 * first message's preferred height plus endPosition, for example 40 + 300 + 60 = 400.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;

namespace Quaretra
{
    public class StoreDetailPopup : MessagePopup
    {
        [SerializeField]
        private ScrollRect scroll;

        [SerializeField]
        private float startPosition;

        [SerializeField]
        private float endPosition;

        protected override void OnBuild()
        {
            base.OnBuild();
            
            float sizeX = startPosition;
            sizeX += messages[0].preferredHeight;
            sizeX += endPosition;

            scroll.content.SetSizeDeltaHeight(sizeX);
        }
    }
}

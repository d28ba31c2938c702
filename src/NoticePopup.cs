/*
 * Shows a notice image loaded from a CDN path, with a "today" toggle; toggle changes and image
 * clicks are reported to the caller as EVENT values.
 */
using Ext.Unity3D.Cdn;
using Mina.Wrapper;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class NoticePopup : MessagePopup
    {

        public enum EVENT
        {
            Today,
            Image,
        }

        #region SubClass
        public class Param : MessagePopup.Param
        {
            public WWWFile.DownloadPath imagePath;
        }
        #endregion

        #region Fields
        [SerializeField]
        private RawImage image;

        [SerializeField]
        private Toggle todayToggle;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            // Reset on each build so each showing starts unchecked.
            todayToggle.isOn = false;
            WWWManaged.SetCdnTexture(image, param.imagePath);
        }

        protected override void OnClose()
        {
            retBuffer.isOk = false;

            base.OnClose();
        }

        public void OnTodayCheck()
        {
            // Reports the toggle state whether it is on or off; checking it also closes the popup
            // at once.
            DoEvent<EVENT>(EVENT.Today, todayToggle.isOn);

            if (todayToggle.isOn)
            {
                Close();
            }
        }

        public void OnClickImage()
        {
            DoEvent<EVENT>(EVENT.Image);
        }
    }
}

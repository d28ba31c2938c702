/*
 * Fills a debug popup with a header, message and stack trace and stacks them top-down. Each text
 * is placed below the previous one's preferred height plus padding, and the content rect is then
 * sized to hold all three.
 */
using Ext.Unity3D;
using Ext.Unity3D.UI;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class DebugPopup : Popup
    {
        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private Text header;
        
        [SerializeField]
        private Text message;

        [SerializeField]
        private Text stackTrace;

        [SerializeField]
        private float padding;

        #region Param
        public class Param : Popup.Param
        {
            public string header;
            public string message;
            public string stackTrace;
        }
        #endregion
        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = (Param)paramBuffer;
            
            float position = 0f;
            header.text = param.header;
            message.text = param.message;
            stackTrace.text = param.stackTrace;

            // Y positions go negative downward: with header 40, padding 10 and message 100, the
            // message sits at -50 and the stack trace at -160.
            position -= header.preferredHeight;
            position -= padding;

            message.rectTransform.SetAnchoredPositionY( position );

            position -= message.preferredHeight;
            position -= padding;

            stackTrace.rectTransform.SetAnchoredPositionY( position );

            // Height adds all three preferred heights and both paddings; no padding follows the
            // stack trace.
            float height = 0f;
            height += header.preferredHeight;
            height += padding;
            height += message.preferredHeight;
            height += padding;
            height += stackTrace.preferredHeight;

            content.SetHeight( height );
        }
    }
}

/*
 * One difficulty toggle. Init sets its label from the Param, and Refresh sets the toggle state and
 * colours the label with onTextColor or offTextColor.
 */
using Quaretra;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class SelectMusicDifficultView : View
    {
        [SerializeField] Toggle toggle;
        [SerializeField] Text text;
        /// <summary>
        /// 한번에 적용하고 싶으면 프리팹에 할당하지 않고 스크립트 레벨에서 지정해도 됨
        /// </summary>
        [SerializeField] Color32 onTextColor;
        [SerializeField] Color32 offTextColor;

        /// <summary>
        /// Colours changed here take effect on the next Refresh.
        /// </summary>
        public Color32 OnTextColor
        {
            get { return onTextColor; }
            set { onTextColor = value; }
        }

        public Color32 OffTextColor
        {
            get { return offTextColor; }
            set { offTextColor = value; }
        }

        public class Param : IDisposable
        {
            public string difficultText;

            public void Dispose()
            {
                difficultText = null;
            }
        }

        public void Init(Param p)
        {
            text.text = p.difficultText;
        }

        public void Refresh(bool isOn)
        {
            // Assigning isOn triggers the toggle's onValueChanged listeners when the value
            // changes.
            toggle.isOn = isOn;
            text.color = isOn ? onTextColor : offTextColor;
        }
    }
}

/*
 * Wraps a ConditionStoreView in a message popup. OnBuild routes the view's Buy and Detail events
 * to the callbacks in Param. OnRefresh rebuilds the slots from itemCount and the data and update
 * callbacks. The today toggle raises the Today event and closes the popup when checked, and
 * closing plays the cancel button sound.
 */
using Quaretra;
using Ext.Unity3D;
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;
using System;
using Mina.Wrapper;

namespace Quaretra
{
    /// <summary>
    /// 조건 상점 인증팝업
    /// </summary>
    public class ConditionStorePopup : MessagePopup
    {
        public class Param : MessagePopup.Param
        {
            /// <summary>
            /// Called on every refresh to get the slot count. Unlike the other callbacks it is not
            /// null-checked, so it must be set.
            /// </summary>
            public Func<int> itemCount;
            public ConditionStoreCellView.OnEventListener getItemDataCallback;
            public ConditionStoreCellView.OnUpdateEventListener itemUpdateCallback;
            public Action<ConditionStorePopup, int> detailClickedCallback;
            public Action<ConditionStorePopup, int> buyClickedCallback;
        }

        public enum EVENT
        {
            Today,
        }

        [SerializeField]
        private ConditionStoreView conditionView;

        [SerializeField]
        private Toggle todayToggle;

        #region properties
        public ConditionStoreView ConditionView
        {
            get { return conditionView; }
        }

        #endregion
        #region
        protected override void OnBuild()
        {            
            base.OnBuild();

            var p = (Param)paramBuffer;

            conditionView.BindEvent(ConditionStoreView.EVENT.Buy, (int evt, object arg) =>
            {
                if (p.buyClickedCallback != null)
                {
                    // The Buy event carries the clicked GameObject, whose name holds the slot
                    // index. int.Parse throws if that name is not an integer.
                    int index = int.Parse(((GameObject)arg).name);
                    p.buyClickedCallback(this, index);
                }
            });

            conditionView.BindEvent(ConditionStoreView.EVENT.Detail, (int evt, object arg) =>
            {
                // The Detail event carries the index directly as a boxed int.
                if (p.detailClickedCallback != null)
                    p.detailClickedCallback(this, (int)arg);
            });
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            
            var p = (Param)paramBuffer;

            // The update callback is invoked through this popup, so it receives this popup instead
            // of the view's own popup argument.
            conditionView.SetSlot(p.itemCount(), p.getItemDataCallback, (popup, view, index) =>
            {
                if (p.itemUpdateCallback != null)
                    p.itemUpdateCallback(this, view, index);
            });
        }

        protected override void OnClose()
        {
            base.OnClose();

            SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
        }

        /// <summary>
        /// Returns false for every click. The OK branch does nothing.
        /// </summary>
        protected override bool OnClickOverride(GameObject go)
        {
            var p = (Param)paramBuffer;
            var ret = retBuffer;
            if (ret.isOk)
            {
                
            }

            return false;
        }

        /// <summary>
        /// The toggle's state is the event argument, and the popup closes only when the toggle is
        /// checked.
        /// </summary>
        public void OnTodayCheck()
        {
            DoEvent(EVENT.Today, todayToggle.isOn);
            if (todayToggle.isOn)
                Close();
        }

        //상점역할중인 scrollView 갱신하기
        public void ScrollViewRefresh()
        {
            conditionView.Refresh();
        }
        #endregion
    }
}

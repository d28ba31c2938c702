/*
 * Shows a scrolling schedule list with a live countdown. OnBuild makes the popup the
 * EnhancedScroller's data delegate. OnRefresh sets the header, reloads the list and starts a
 * coroutine that rewrites the remaining time every frame until the expiry time passes or the popup
 * is destroyed. The scroller calls back into GetNumberOfCells and GetCellView, which read
 * cellParams from the same Param. Cell button presses are re-raised as EventType.Button.
 */
using EnhancedUI.EnhancedScroller;
using Ext.Async;
using Ext.Unity3D;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class SchedulePopup : Popup, IEnhancedScrollerDelegate
    {
        public enum EventType
        {
            Button,
        }

        #region SubClass
        public class Param : Quaretra.Popup.Param
        {
            public string remainingTimeHeader;
            /// <summary>
            /// Supplies the current time for the countdown; it is read once per frame.
            /// </summary>
            public Func<DateTime> timeFunc;

            public List<ScheduleCellView.Param> cellParams;
            public DateTime expiredTime;
        }
        #endregion

        #region Fields
        [SerializeField]
        private Text remainingTimeHeader;

        [SerializeField]
        private Text remainingTime;

        [SerializeField]
        private EnhancedScroller enhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView cellViewPrefab;

        [SerializeField]
        private float cellViewSize;

        [SerializeField]
        private Coroutine coroutine;
        #endregion

        public SchedulePopup()
         : base()
        {

        }

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = (Param)paramBuffer;
            // Must be set before any ReloadData, because the scroller asks this delegate for cell
            // counts and cell views.
            enhancedScroller.Delegate = this;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            Param param = (Param)paramBuffer;

            remainingTimeHeader.text = param.remainingTimeHeader;

            enhancedScroller.ReloadData();

            // this == null uses Unity's destroyed-object comparison, so the condition turns true
            // once the popup is destroyed. Each OnRefresh starts another countdown task.
            var signal = new CancellableSignal(() => this == null);
            CoroutineTaskManager.AddTask(RemainingTimeTask(signal, param));
        }

        public void SetExpiredTime(DateTime expiredTime)
        {
            Param param = (Param)paramBuffer;

            param.expiredTime = ScheduleControl.ExpiredTime;
        }

        public void Refresh(List<ScheduleCellView.Param> cellParams)
        {
            Param param = (Param)paramBuffer;

            // Stores the new list in the shared Param that GetNumberOfCells and GetCellView read.
            param.cellParams = cellParams;

            Refresh();
        }

        private IEnumerator RemainingTimeTask(CancellableSignal signal, Param param)
        {
            var wfef = new WaitForEndOfFrame();

            while (true)
            {
                DateTime nowTime = param.timeFunc();

                TimeSpan remainingTime = param.expiredTime - nowTime;
                // Only Hours, Minutes and Seconds are printed: 1 h 5 min 9 s remaining shows as
                // 01:05:09.
                this.remainingTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

                yield return wfef;

                // Checked after the frame wait, so the last text written when expiry is reached
                // stays on screen; cancellation stops without writing again.
                if (CancellableSignal.IsCanceled(signal))
                {
                    yield break;
                }
                else if (nowTime >= param.expiredTime)
                {
                    break;
                }
            }
        }

        #region IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            Param param = (Param)paramBuffer;
            return param.cellParams.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellViewSize;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            Param param = (Param)paramBuffer;

            var cellView = scroller.GetCellView(cellViewPrefab) as ScheduleCellView;
            if (cellView != null)
            {
                cellView.name = dataIndex.ToString();
                cellView.dataIndex = dataIndex;
                cellView.cellIndex = cellIndex;
                cellView.SetData(param.cellParams[dataIndex], (go) =>
                {
                    DoEvent<EventType>(EventType.Button, go);
                });
            }

            return cellView;
        }
        #endregion
    }
}

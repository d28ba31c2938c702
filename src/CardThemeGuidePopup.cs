/*
 * Fills an EnhancedScroller with theme guide cells, with this popup acting as its delegate. The
 * cell count comes from cellParams, every cell has the fixed cellViewSize, and cell views are
 * recycled from the prefab and filled by data index. OnBuild sets the album title and reloads the
 * scroller at position 0.
 */
using Quaretra;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 카드 테마 가이드 팝업
    /// </summary>
    public class CardThemeGuidePopup : Popup, IEnhancedScrollerDelegate
    {
        public class Param : Popup.Param
        {
            public string albumName;
            public List<CardThemeGuideCellView.Param> cellParams;
        }

        [SerializeField]
        private Text albumName;

        [SerializeField]
        private EnhancedScroller enhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView cellViewPrefab;

        [SerializeField]
        private float cellViewSize;

        #region
        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;
            albumName.text = p.albumName;

            enhancedScroller.Delegate = this;
            enhancedScroller.ReloadData(0f);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            var p = (Param)paramBuffer;
            return p.cellParams.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellViewSize;
        }

        /// <summary>
        /// Asks the scroller for a recycled or new instance of the prefab. If the instance is not a
        /// CardThemeGuideCellView, the as cast gives null and null is returned. Otherwise the cell
        /// is named and indexed by its data index and filled from cellParams.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var p = (Param)paramBuffer;

            CardThemeGuideCellView cellView = scroller.GetCellView(cellViewPrefab) as CardThemeGuideCellView;
            if (cellView != null)
            {
                cellView.name = dataIndex.ToString();
                cellView.dataIndex = dataIndex;
                cellView.cellIndex = cellIndex;
                cellView.SetData(p.cellParams[dataIndex]);
            }

            return cellView;
        }
        #endregion
    }
}

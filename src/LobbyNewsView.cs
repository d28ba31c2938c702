/*
 * Shows lobby news as a paged horizontal scroller that advances on its own. Initialize must run
 * first: it creates the empty list, sets the delegate and hooks page-jump completion to the page
 * indicator and PageJumpListener. SetNews fills the list, reloads, builds the indicator dots and
 * starts the timer. Update then jumps to the next page each time refreshTime passes, wrapping to
 * the first page.
 */
using System;
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class LobbyNewsView : View, IEnhancedScrollerDelegate {
		public enum TouchEvent
		{
			Item
		}

		public delegate void PageJumpDelegate(int pageIndex);
		/// <summary>
		/// 페이지를 넘기면 호출되는 Delegate.
		/// </summary>
		public event PageJumpDelegate PageJumpListener;

		[SerializeField]
		private EnhancedScroller scroller;
		
		[SerializeField]
		private LobbyNewsCellView cellViewPrefab;
		
		[SerializeField]
		private float cellViewSize;
		
		[SerializeField]
		private PageIndicatorView pageIndicator;

		/// <summary>
		/// Read by GetNumberOfCells, so it must exist before the scroller reloads; Initialize
		/// creates it.
		/// </summary>
		private SmallList<WWWFile.DownloadPath> dataList;
		private bool isSetup = false;
		/// <summary>
		/// Time.unscaledTime when the current page's wait began; unscaled, so paging does not
		/// depend on Time.timeScale.
		/// </summary>
		private float timeStart;
		private float timeLength;

		private void Update() {
			if(!isSetup) { return; }
			// While the scroller is pressed or a popup is shown, the start time keeps resetting,
			// so no automatic jump happens.
			if(scroller.IsPressed || Popup.IsShown) {
				timeStart = Time.unscaledTime;
			}
			
			// With refreshTime 5, 2.5 seconds gives 0.5 and 5 seconds gives 1. A zero or negative
			// refreshTime gives 1 on every frame.
			var timePercent = 0 < timeLength ? Mathf.Clamp01((Time.unscaledTime - timeStart) / timeLength) : 1;
			// On reaching 1 the timer restarts and the view jumps one page past the indicator's
			// index.
			if(timePercent == 1) {
				timeStart = Time.unscaledTime;
				JumpToDataIndex(pageIndicator.Index + 1);
			}
		}

		public void Initialize() {
			dataList = new SmallList<WWWFile.DownloadPath>();

			this.scroller.Delegate = this;
			this.scroller.pageJumpComplete = (scroller, cellIndex, dataIndex) => {
				// A finished jump to the page already shown neither updates the indicator nor
				// raises PageJumpListener.
				if(pageIndicator.Index == dataIndex) { return; }

				pageIndicator.SetIndex(dataIndex);
				if(PageJumpListener != null) {
					PageJumpListener(dataIndex);
				}
			};
		}
		
		public void SetNews(System.Collections.Generic.List<WWWFile.DownloadPath> pathList, float refreshTime) {
			// A null or empty list returns early and keeps the previous news and timer.
			if(pathList == null || pathList.Count <= 0) {
				return;
			}

			dataList = new SmallList<WWWFile.DownloadPath>();
			for(int i = 0, cnt = pathList.Count; i < cnt; ++i) {
				dataList.Add(pathList[i]); 
			}
			
			scroller.ReloadData();
			// Horizontal dragging is turned off when there is only one banner.
			scroller.ScrollRect.horizontal = pathList.Count == 1 ? false : true;
			pageIndicator.CreateDots(pathList.Count);
			pageIndicator.SetIndex(0);

			// isSetup is set only after data is loaded, so Update does nothing until then.
			isSetup = true;
			timeStart = Time.unscaledTime;
			timeLength = refreshTime;
		}
		
		private void JumpToDataIndex(int dataIndex) { 
			// Wraps the index: with 3 pages, 3 becomes 0 and -1 becomes 2; 1 stays 1.
			dataIndex = 0 <= dataIndex ? (dataIndex < scroller.NumberOfCells ? dataIndex : 0) : scroller.NumberOfCells - 1;
			
			var snapJumpToOffset = scroller.pageJumpToOffset;
			var snapCellCenterOffset = scroller.pageCellCenterOffset;
			var snapTweenType = scroller.snapTweenType;
			var snapTweenTime = scroller.pageTime;
			
			scroller.JumpToDataIndex(dataIndex, 
			                         snapJumpToOffset, 
			                         snapCellCenterOffset, 
			                         true, 
			                         snapTweenType, 
			                         snapTweenTime, 
			                         () => {pageIndicator.SetIndex(dataIndex);});
		}
		
		#region IEnhancedScrollerDelegate Implementation
		
		public int GetNumberOfCells (EnhancedScroller scroller)
		{
			return this.dataList.Count;
		}
		
		public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
		{
			return cellViewSize;
		}
		
		public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var cellView = this.scroller.GetCellView(cellViewPrefab) as LobbyNewsCellView;
			if(cellView != null)
			{
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				// Each cell reports a click as an Item touch event with its own GameObject.
				cellView.SetData(dataList[dataIndex], (go) => {this.DoEvent<TouchEvent>(TouchEvent.Item, go);});
			}
			
			return cellView;
		}
		
		#endregion
	}
}

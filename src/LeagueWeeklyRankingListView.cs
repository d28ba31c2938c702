/*
 * Drives the weekly ranking list through an EnhancedScroller. SetSlot stores the row count and the
 * listener that supplies row data, then reloads the scroller, which calls back into the delegate
 * methods. Each row has the fixed size space. Clicks on rows are turned into User or NPC events,
 * and JumpToDataIndex scrolls to a given row.
 */
using System;
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
	public class LeagueWeeklyRankingListView : View, IEnhancedScrollerDelegate {
		public enum EVENT{User, NPC}

		[SerializeField]
		private EnhancedScroller scroller;

		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;
		
		[SerializeField]
		private float space;

		private LeagueWeeklyRankingCellView.OnEventListener onEventListener;
		private int maxCount;		

		public EnhancedScroller Scroller {
			get {
				return this.scroller;
			}
		}

		private void Awake() {
			// Sets itself as the scroller's delegate before any reload, so the scroller asks this
			// view for counts, sizes and cells.
			scroller.Delegate = this;
		}
		
		/// <summary>
		/// maxCount and the listener must be set before ReloadData, since the reload reads both.
		/// </summary>
		public void SetSlot(int maxCount, LeagueWeeklyRankingCellView.OnEventListener eventListener) {
			this.maxCount = maxCount;
			this.onEventListener = eventListener;

			scroller.ReloadData();
		}

		public void Refresh() {
			// Redraws only the cells now on screen, without changing the count.
			scroller.RefreshActiveCellViews();
		}

		public void JumpToDataIndex(int dataIndex, bool isTween) {
			// A negative index leaves the scroll position unchanged.
			if(dataIndex < 0) {return;}

			// Indices below maxCount - 5 snap using the scroller's own snap settings; with isTween
			// false the tween time is 0, so the jump is instant.
			if(dataIndex < maxCount - 5) {
				var snapJumpToOffset = scroller.snapJumpToOffset;
				var snapCellCenterOffset = scroller.snapCellCenterOffset;
				var snapTweenType = scroller.snapTweenType;
				var snapTweenTime = isTween ? scroller.snapTweenTime : 0;

				scroller.JumpToDataIndex(
					dataIndex, 
					snapJumpToOffset, 
					snapCellCenterOffset,
					true, 
					snapTweenType, 
					snapTweenTime);
			}
			else {
				var rectSize = scroller.ScrollRectSize;
				var padding = scroller.padding;
				// Otherwise it scrolls straight to the end of the content: with maxCount 50, space
				// 100, padding 10 and 10 and a 600 view, 5000 + 20 - 600 gives 4420.
				var p = maxCount * space + padding.top + padding.bottom - rectSize;

				scroller.ScrollPosition = p;
			}
		}

		#region IEnhancedScrollerDelegate Implementation
		
		public int GetNumberOfCells (EnhancedScroller scroller)
		{
			return maxCount;
		}
		
		public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
		{
			return space;
		}
		
		public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var cellView = this.scroller.GetCellView(cellViewPrefab) as LeagueWeeklyRankingCellView;
			if(cellView != null)
			{
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				cellView.SetItem(onEventListener, (go, isUser) => { 
					if(isUser) {
						// A user row passes the cell's GameObject with the event; an NPC row sends
						// no object.
						DoEvent<EVENT>(EVENT.User, cellView.gameObject);
					}
					else {
						DoEvent<EVENT>(EVENT.NPC);
					}
				});
			}

			return cellView;
		}
		
		#endregion
	}
}

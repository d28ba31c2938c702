/*
 * Presents a music ranking as a virtualized list by acting as the data source for an
 * EnhancedScroller. SetSlot stores the row count and the listener that supplies each row's Param,
 * then reloads. The scroller calls the delegate members below to size and fill each cell, and a
 * press on any row is raised as TouchEvent.User with that row's GameObject.
 */
namespace Quaretra {
	using UnityEngine;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D.UI;
	using Ext.Unity3D.Cdn;
	using Ext.Unity3D;
	using Ext.String;
	using Ext;
	using System;

	public class MusicRankingScrollView :
		View,
		IEnhancedScrollerDelegate {
		[SerializeField]
		private EnhancedScroller scroller;
		[SerializeField]
		private float cellViewSize;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;
		private int maxCount;
		private MusicRankingItemView.OnEventListener onEventListener;

		// ========================================
		public EnhancedScroller Scroller {
			get {
				return this.scroller;
			}
		}

		// ========================================
		private void Start() {
			this.scroller.Delegate = this;
		}
		public void SetSlot(int count, MusicRankingItemView.OnEventListener listener) {
			this.maxCount = count;
			this.onEventListener = listener;
			scroller.ReloadData();
		}
		public void Refresh() {
			this.scroller.RefreshActiveCellViews();
		}

		/// <summary>
		/// Of these values, GetCellView below raises only User.
		/// </summary>
		public enum TouchEvent {
			TheFirst,
			User,
		}
		#region IEnhancedScrollerDelegate members
		public int GetNumberOfCells(EnhancedScroller scroller) {
			return this.maxCount;
		}
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
			return this.cellViewSize;
		}
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
			// Cells are recycled by the scroller, so the index fields are rewritten on every call
			// even when SetItem skips its one-time setup.
			var cellView = scroller.GetCellView(this.cellViewPrefab) as MusicRankingItemView;
			if (cellView != null) {
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				// The listener handed over here is kept only on a cell's first SetItem call.
				cellView.SetItem(this.onEventListener, (GameObject go) => {
					this.DoEvent<TouchEvent>(TouchEvent.User, go.gameObject);
				});
			}
			return cellView;
		}
		#endregion IEnhancedScrollerDelegate members
	}
}

/*
 * Presents the hall of fame as a virtualized list by acting as the data source for an
 * EnhancedScroller. SetSlot stores the row count and a per-row data listener, then reloads the
 * scroller, which calls back into the delegate members below to size and fill each cell. A touch
 * on any cell is reported upward as TouchEvent.User carrying that cell's GameObject.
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

	public class HallOfFameScrollView :
		View,
		IEnhancedScrollerDelegate {
		[SerializeField]
		private EnhancedScroller scroller;
		[SerializeField]
		private float cellViewSize;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;
		private int maxCount;
		private HallOfFameItemView.OnEventListener onEventListener;

		// ========================================
		public EnhancedScroller Scroller {
			get {
				return this.scroller;
			}
		}

		// ========================================
		private void Start() {
			// The scroller only asks for counts and cell views once this delegate is assigned.
			this.scroller.Delegate = this;
		}
		public void SetSlot(int count, HallOfFameItemView.OnEventListener listener) {
			this.maxCount = count;
			this.onEventListener = listener;
			scroller.ReloadData();
		}
		public void Refresh() {
			this.scroller.RefreshActiveCellViews();
		}

		public enum TouchEvent {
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
			// The cast yields null if the prefab's cell view is not a HallOfFameItemView, and that
			// null is returned to the scroller unchanged.
			var cellView = scroller.GetCellView(this.cellViewPrefab) as HallOfFameItemView;
			if (cellView != null) {
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				// The callback passes the touched cell's GameObject to DoEvent, so listeners can
				// tell which row was pressed by reading its name or its indexes.
				cellView.SetItem(this.onEventListener, (GameObject go) => {
					this.DoEvent<TouchEvent>(TouchEvent.User, go.gameObject);
				});
			}
			return cellView;
		}
		#endregion IEnhancedScrollerDelegate members
	}
}

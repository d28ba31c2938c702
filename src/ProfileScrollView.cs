/*
 * Lays out selectable profiles as a virtualized grid in an EnhancedScroller. Each scroller cell is
 * a row of `row` profiles. SetSlot turns the profile count into a row count and stores two
 * listeners: one gives the currently selected profile index, the other gives each profile's data.
 * The scroller then fills each row through ProfileCellView.SetData, and a toggle switched on in
 * any row is raised as TouchEvent.Profile.
 */
namespace Quaretra {
	using UnityEngine;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D.UI;
	using Ext.Unity3D;
	using System;

	public class ProfileScrollView :
		View,
		IEnhancedScrollerDelegate {
		[SerializeField]
		private EnhancedScroller scroller;
		[SerializeField]
		private float cellViewSize;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;
		/// <summary>
		/// Profiles per row; this must match the number of item slots in the cell prefab, since
		/// ProfileCellView computes global indexes from it.
		/// </summary>
		[SerializeField]
		private int row = 7;
		private int maxCount;
		private ProfileCellView.ProfileChangedDelegate profileChangedListener;
		public delegate int GetSelectedProfileDelegate();
		private GetSelectedProfileDelegate getSelectedProfileListener;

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
		public void SetSlot(float count, GetSelectedProfileDelegate selectedListner, ProfileCellView.ProfileChangedDelegate listener) {
			this.getSelectedProfileListener = selectedListner;
			// The count is a float, so the division is not truncated: 15 profiles at 7 per row
			// give 2.14, rounded up to 3 rows.
			this.maxCount = Mathf.CeilToInt(count / row);
			this.profileChangedListener = listener;
			scroller.ReloadData();
		}
		public void Refresh() {
			this.scroller.RefreshActiveCellViews();
		}

		public enum TouchEvent {
			Profile,
		}

		#region IEnhancedScrollerDelegate members
		public int GetNumberOfCells(EnhancedScroller scroller) {
			return this.maxCount;
		}
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
			return this.cellViewSize;
		}
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
			var cellView = scroller.GetCellView(this.cellViewPrefab) as ProfileCellView;
			if (cellView != null) {
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				// The selected index is asked for again each time a row is built, and SetData
				// marks the slot matching it; this listener must be set through SetSlot before the
				// scroller requests cells.
				int selectIndex = this.getSelectedProfileListener();
				// The scroll view's own GameObject serves as the mask area, so the ToggleGroup on
				// it spans the profiles of every row.
				cellView.SetData(this.row, this.profileChangedListener, gameObject, selectIndex, (go) => {
					this.DoEvent<TouchEvent>(TouchEvent.Profile, go.gameObject);
				});
			}
			return cellView;
		}
		#endregion IEnhancedScrollerDelegate members
	}
}

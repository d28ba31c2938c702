/*
 * Feeds an EnhancedScroller with rows of nation flags. SetSlot stores the listeners and the row
 * count and reloads the scroller, which then asks this delegate for the number of rows, their size
 * and each row's cell. Each cell is taken from the scroller's pool of the prefab and given its
 * indexes, the listeners and the currently selected index. A toggled flag is raised as
 * TouchEvent.Nation with the toggle's GameObject.
 */
namespace Quaretra {
	using UnityEngine;
	using EnhancedUI.EnhancedScroller;

	/// <summary>
	/// Scrolling grid of nation flags, where each scroller row holds several items.
	/// </summary>
	public class NationScrollView :
		View,
		IEnhancedScrollerDelegate {
		[SerializeField]
		private EnhancedScroller scroller;
		[SerializeField]
		private float cellViewSize;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;
		[SerializeField]
		private int row = 7;
		private int maxCount;
		private NationCellView.NationChangedDelegate nationChangedListener;
		public delegate int GetSelectedNationDelegate();
		private GetSelectedNationDelegate getSelectedNationListener;

		public EnhancedScroller Scroller {
			get {
				return this.scroller;
			}
		}

		public enum TouchEvent {
			Nation,
		}

		public void SetSlot(float count, GetSelectedNationDelegate selectedListener, NationCellView.NationChangedDelegate listener) {
			this.getSelectedNationListener = selectedListener;
			// Example: with row at 7 items per row, 30 nations give 30 / 7 = 4.29, rounded up to 5
			// rows, the last holding 2.
			this.maxCount = Mathf.CeilToInt(count / row);
			this.nationChangedListener = listener;
			scroller.ReloadData();
		}

		#region IEnhancedScrollerDelegate members
		public int GetNumberOfCells(EnhancedScroller scroller) {
			return this.maxCount;
		}
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
			return this.cellViewSize;
		}
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
			var cellView = scroller.GetCellView(this.cellViewPrefab) as NationCellView;
			if (cellView != null) {
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				cellView.SetData(this.row, this.nationChangedListener, gameObject, this.getSelectedNationListener(), (toggle) => {
					this.DoEvent<TouchEvent>(TouchEvent.Nation, toggle.gameObject);
				});
			}
			return cellView;
		}
		#endregion IEnhancedScrollerDelegate members
	}
}

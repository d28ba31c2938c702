/*
 * HelpListView supplies an EnhancedScroller with the number of rows, each row's height and a
 * filled row view, all taken from the values and listeners SetSlot stores. The scroller drives
 * these three callbacks itself once ReloadData runs.
 */
using System;

using EnhancedUI.EnhancedScroller;

using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Scrolling list of the help topic's contents; each row's height comes from the height
	/// listener.
	/// </summary>
	public class HelpListView : View, IEnhancedScrollerDelegate
	{
		[SerializeField]
		private EnhancedScroller scroller = null;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab = null;

		private int maxCount;
		private Func<HelpListItemView, int, HelpListItemView.Param> itemListener;
		private HelpPopup.HelpTextHeightListener heightListener;

		private void Awake()
		{
			// The scroller must have this view as its delegate before SetSlot reloads it, because
			// it queries the delegate for counts, sizes and cells.
			scroller.Delegate = this;
		}

		public void SetSlot(int maxCount, Func<HelpListItemView, int, HelpListItemView.Param> itemListener, HelpPopup.HelpTextHeightListener heightListener)
		{
			this.maxCount = maxCount;
			this.itemListener = itemListener;
			this.heightListener = heightListener;
			// The stored values must be in place before ReloadData, because the reload calls
			// straight back into the methods below.
			scroller.ReloadData();
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return maxCount;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Row heights come from the listener, which is given the HelpPopup above this view, a
			// fixed 0 and the row index as a short.
			return heightListener(GetComponentInParent<HelpPopup>(), 0, (short)dataIndex);
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var cellView = this.scroller.GetCellView(cellViewPrefab) as HelpListItemView;
			if (cellView != null)
			{
				// The recycled view is named and indexed after its data row, and then filled from
				// itemListener. A view that is not a HelpListItemView comes back as null and is
				// returned unfilled.
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
				cellView.Refresh(itemListener(cellView, dataIndex));
			}
			return cellView;
		}
	}
}

/*
 * Runs a horizontally scrolled card album list, with each scroller cell holding up to `row`
 * entries. Initialize must be called first so the scroller asks this view for its cell count, size
 * and cell views. SetData then stores the row count and listener, reloads the scroller, and
 * toggles the left and right arrows as the scroll position changes.
 */
namespace Quaretra {
using UnityEngine;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;

public class CardBookListView : View, IEnhancedScrollerDelegate {

	public enum EventType {
		Album,
	};


	[SerializeField] EnhancedScroller scroller = null;
	[SerializeField] CardBookAlbumCellView cellViewPrefab = null;
	[SerializeField] float cellViewSize = 0f;
	[SerializeField] int row = 2;
	[SerializeField] RectTransform left = null;
	[SerializeField] RectTransform right = null;

	int maxCount = 0;

	CardBookAlbumCellView.Listener testListener;

	public void Initialize()
	{
		scroller.Delegate = this;
	}

	public void SetData(float count, CardBookAlbumCellView.Listener listener)
	{
		// Cell count is the entry count divided by entries per cell, rounded up: 5 entries with
		// row 2 gives 3 cells.
		maxCount = Mathf.CeilToInt(count / (float)row);
		testListener = listener;
		scroller.ReloadData();

		// Clearing first keeps repeated SetData calls from stacking arrow handlers.
		scroller.ScrollRect.onValueChanged.RemoveAllListeners();
		scroller.ScrollRect.onValueChanged.AddListener((nextPos) =>
		{
			// Each arrow hides only at its exact end position, (0,0) for left and (1,0) for right.
			left.gameObject.SetActive(nextPos != Vector2.zero);
			right.gameObject.SetActive(nextPos != Vector2.right);
		});
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return maxCount;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return cellViewSize;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The scroller reuses or creates a cell from the prefab; a failed cast returns null with
		// nothing set.
		CardBookAlbumCellView cellView = scroller.GetCellView(cellViewPrefab) as CardBookAlbumCellView;

		if (cellView != null) {
			cellView.name = dataIndex.ToString();
			cellView.dataIndex = dataIndex;
			cellView.cellIndex = cellIndex;

			cellView.SetData(row, testListener, (go) => {
				this.DoEvent(EventType.Album, go);
			});
		}

		return cellView;
	}
}
}

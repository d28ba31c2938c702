/*
 * Hosts an EnhancedScroller of RecommendCellView cells as its delegate and shows the notExist text
 * when there is nothing to list. SetSlot stores the count and the draw and update listeners, sets
 * the padding and reloads. GetCellView hands those listeners to each recycled cell. A detail
 * request raises EVENT.Detail with the data index, and a click raises EVENT.Buy with the cell's
 * GameObject.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

namespace Quaretra
{
	public class StoreRecommendView : View, IEnhancedScrollerDelegate
	{
		public enum EVENT
		{
			Buy,
			Detail,
		}

		[SerializeField]
		private Text notExist;

		[SerializeField]
		private EnhancedScroller scroller = null;

		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab = null;

		[SerializeField]
		private float space = 0;

		private RecommendCellView.OnEventListener onEventListener = null;
		private RecommendCellView.OnUpdateEventListener onUpdateEventListener = null;
		private RecommendCellView.OnDetailEventListener onDetailEventListener = null;

		private int maxCount;

		private readonly int paddingSingle = 366;
		private readonly int paddingDouble = 190;

		public Text NotExist { get { return notExist; } }
		public EnhancedScroller Scroller { get { return scroller; } }

		public float Space { get { return space; } }

		private void Awake()
		{
			scroller.Delegate = this;
		}

		public void SetSlot(int maxCount, RecommendCellView.OnEventListener eventListener, RecommendCellView.OnUpdateEventListener updateEventListener)
		{
			this.maxCount = maxCount;

			// The empty text shows for a count of 0 or less and hides for any positive count.
			notExist.gameObject.SetActive(maxCount > 0 ? false : true);
			int padding = 0;
			// Left padding: 1 cell gets paddingSingle, 2 cells get paddingDouble, and 0 or 3 and
			// above get 0.
			switch (maxCount)
			{
				case 1: padding = paddingSingle; break;
				case 2: padding = paddingDouble; break;
			}
			scroller.padding.left = padding;

			onEventListener = eventListener;
			onUpdateEventListener = updateEventListener;

			scroller.ReloadData(0.0f);
		}

		public void Refresh()
		{
			scroller.RefreshActiveCellViews();
		}
		/// <summary>
		/// Raises Detail with a GameObject, while the cell path raises it with an int index.
		/// </summary>
		public void OnDetail(GameObject go)
		{
			DoEvent<EVENT>(EVENT.Detail, go.gameObject);
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return maxCount;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Every cell uses the same size, the serialized space value.
			return space;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			RecommendCellView cellView = this.scroller.GetCellView(cellViewPrefab) as RecommendCellView;
			if (null != cellView)
			{
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
                cellView.SetItem(
                    onEventListener, 
                    onUpdateEventListener, 
                    (int index) => {
						DoEvent<EVENT>(EVENT.Detail, index);
                }, 
                (GameObject go) => {
                    DoEvent<EVENT>(EVENT.Buy, go.gameObject);
                }
				);
			}

			return cellView;
		}
	}
}

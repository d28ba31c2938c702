/*
 * Hosts an EnhancedScroller of ConditionStoreCellView cells and acts as its delegate. SetSlot sets
 * the cell count, stores the draw and update listeners, and reloads the scroller. GetCellView then
 * fetches recycled cells and passes those listeners to each one. A cell's detail request raises
 * EVENT.Detail with the data index, and a button click raises EVENT.Buy with the cell's
 * GameObject.
 */
using System;
using Quaretra;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class ConditionStoreView : View, IEnhancedScrollerDelegate
{
		public enum EVENT
		{
				Buy,
				Detail,
		}

		[SerializeField]
		private EnhancedScroller scroller = null;

		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab = null;

		[SerializeField]
		private float space = 0;

		private ConditionStoreCellView.OnEventListener onEventListener      = null;
		private ConditionStoreCellView.OnUpdateEventListener onUpdateEventListener = null;
		private ConditionStoreCellView.OnDetailEventListener onDetailEventListener = null;

		private int maxCount;

		private readonly int paddingSingle = 290;
		private readonly int paddingDouble = 65;
		
		public EnhancedScroller Scroller
		{
			get
			{
				return scroller;
			}
		}

		public float Space
		{
			get
			{
				return space;
			}
		}

		private void Awake()
		{
				// This must be set before any reload so that the scroller asks this view for
				// counts, sizes and cells.
				scroller.Delegate = this;
		}

		public void SetSlot(int maxCount, 
                       ConditionStoreCellView.OnEventListener eventListener, 
                       ConditionStoreCellView.OnUpdateEventListener updateEventListener)
		{
				this.maxCount = maxCount;

				// Left padding depends on the count: 1 uses paddingSingle, 2 uses paddingDouble,
				// and any other count, such as 0 or 3, gets 0.
				int padding = 0;
				switch (maxCount)
				{
						case 1:
								padding = paddingSingle;
								break;

						case 2:
								padding = paddingDouble;
								break;
				}
				scroller.padding.left = padding;

				onEventListener = eventListener;
				onUpdateEventListener = updateEventListener;

				// Rebuilds the cells from the new count and listeners, scrolled to the start.
				scroller.ReloadData(0.0f);
		}

		public void Refresh()
		{
				scroller.RefreshActiveCellViews();
		}
		public void OnDetail(GameObject go)
		{
			DoEvent<EVENT>(EVENT.Detail, go.gameObject);
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
				return maxCount;
		}

		/// <summary>
		/// Every cell has the same size, the serialized space value.
		/// </summary>
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
				return space;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
            ConditionStoreCellView cellView = this.scroller.GetCellView(cellViewPrefab) as ConditionStoreCellView;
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

/*
 * Lists a fixed number of ruby store slots in an EnhancedScroller that uses this view as its
 * delegate. SetSlot stores the count and the cell listener, then reloads. The scroller then asks
 * for the count, each cell's size and each cell view, and a cell's buy callback is raised as this
 * view's Buy event.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class StoreRubyView : View, IEnhancedScrollerDelegate
{
	public enum EVENT
	{
		Buy,
	}
	
	[SerializeField]
	private EnhancedScroller scroller = null;
	
	[SerializeField]
	private EnhancedScrollerCellView cellViewPrefab = null;
	
	[SerializeField]
	private float space = 0;
	
	private RubyCellView.OnEventListener onEventListener;
	
	private int maxCount;
	
	private void Awake()
	{
		scroller.Delegate = this;
	}
	
	public void SetSlot(int maxCount, RubyCellView.OnEventListener eventListener)
	{
		this.maxCount = maxCount;
		
		onEventListener = eventListener;
		
		// ReloadData must come after the two assignments above, or the rebuilt cells would read
		// the old count and listener.
		scroller.ReloadData(0.0f);
	}
	
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return maxCount;
	}
	
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return space;
	}
	
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		RubyCellView cellView = this.scroller.GetCellView(cellViewPrefab) as RubyCellView;
		if(null != cellView)
		{
			cellView.name = dataIndex.ToString();
			cellView.dataIndex = dataIndex;
			cellView.cellIndex = cellIndex;
			cellView.SetItem(onEventListener, (GameObject go) => {
				DoEvent<EVENT>(EVENT.Buy, go.gameObject);
			});
		}
		
		return cellView;
	}
}
}

/*
 * A scroller cell that draws one card pack through its StoreItem. SetItem stores a listener that
 * returns the Param for this cell's dataIndex. RefreshCellView calls that listener and passes the
 * item data to StoreItem.Refresh. Button clicks report the cell's GameObject to the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;
using System;

namespace Quaretra
{
public class CardPackCellView : EnhancedScrollerCellView
{
	public delegate Param OnEventListener(CardPackCellView view, int dataIndex);
	private OnEventListener onEventListener = null;
	
	[SerializeField]
	private bool isInstantiate;

	[SerializeField]
	private ExpandButton button;
	
	[SerializeField]
	private StoreItem storeItem;
	
	protected Param paramBuffer;
	
	public class Param : IDisposable
	{
		public StoreItem.Param itemParam;
		
		public void Dispose()
		{
			itemParam = null;
		}
	}
	
	/// <summary>
	/// Reuses one Param per cell, clearing it on each call after the first, so a caller must not
	/// keep an earlier result.
	/// </summary>
	public Param GetParam()
	{
		if(null == paramBuffer)
			paramBuffer = new Param();
		else
			paramBuffer.Dispose();
		
		return paramBuffer;
	}
	
	private void Awake()
	{
		isInstantiate = false;
	}
	
	public override void RefreshCellView()
	{
		if(null != onEventListener)
		{
			Refresh(onEventListener(this, dataIndex));
		}
	}
	
	private void Refresh(Param p)
	{
		storeItem.Refresh(p.itemParam);
	}
	
	/// <summary>
	/// Only the first call stores the listener and wires the button. Later calls, as when the
	/// scroller reuses this cell, just redraw with the listener from that first call.
	/// </summary>
	public void SetItem(OnEventListener handler, Action<GameObject> callback = null)
	{
		if(isInstantiate)
		{
			RefreshCellView();
			return;
		}
		
		isInstantiate = true;
		
		onEventListener = handler;
		RefreshCellView();
		
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => {
			if(null != callback) callback(this.gameObject);
		});
	}
}
}

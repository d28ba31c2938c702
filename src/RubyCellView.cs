/*
 * A scroller cell that draws one ruby offer through a RubyStoreItem. SetItem stores a listener
 * that returns the Param for this cell's dataIndex. RefreshCellView calls it and hands the item
 * data to the store item, and a button click passes the cell's GameObject to the callback.
 */
using System;
using Quaretra;
using UnityEngine;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class RubyCellView : EnhancedScrollerCellView
{
	public delegate Param OnEventListener(RubyCellView view, int dataIndex);
	private OnEventListener onEventListener = null;
	
	[SerializeField]
	private bool isInstantiate;

	[SerializeField]
	private ExpandButton button;
	
	[SerializeField]
	private RubyStoreItem storeItem;
	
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
	/// Hands back one reused Param, cleared on each call after the first.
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
	
	public void SetItem(OnEventListener handler, Action<GameObject> callback = null)
	{
		// Later calls only redraw; the listener and button wiring from the first call stay.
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

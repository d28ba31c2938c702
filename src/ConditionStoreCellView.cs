/*
 * A scroller cell for a conditional store offer that draws a ConditionStoreItem and disables its
 * button while the offer is sold out. SetItem takes three listeners from the owning view. One
 * returns the Param for this cell's dataIndex, one is called every frame, and one receives the
 * dataIndex when OnDetail runs. Button clicks pass the cell's GameObject to a separate callback.
 */
using System;
using Quaretra;
using UnityEngine;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class ConditionStoreCellView : EnhancedScrollerCellView
{
	public delegate void OnDetailEventListener(int dataIndex);
	
	public delegate Param OnEventListener(ConditionStoreCellView view, int dataIndex);
	private OnEventListener onEventListener = null;

	public delegate void OnUpdateEventListener(ConditionStorePopup popup, ConditionStoreCellView view, int dataIndex);
	private OnUpdateEventListener onUpdateEventListener = null;

	private OnDetailEventListener onDetailEventListener = null;
	
	[SerializeField]
	private bool isInstantiate;

	[SerializeField]
	private ExpandButton button;
	
	[SerializeField]
	private ConditionStoreItem storeItem;
	
	protected Param paramBuffer;
	
	public class Param : IDisposable
	{
		public ConditionStoreItem.Param itemParam;
		public bool isSoldout;
		
		public void Dispose()
		{
			itemParam = null;
			isSoldout = false;
		}
	}
	
	/// <summary>
	/// Returns the same Param instance each time, cleared first so itemParam is null and isSoldout
	/// is false.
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
	
	// 주기적인 데이터 갱신
	private void Update()
	{
		if ( null != onUpdateEventListener )
		{
			// The popup argument is always null here; only the cell and its index are supplied.
			onUpdateEventListener(null, this, dataIndex);
		}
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
		// A listener that returns null leaves the cell as it was last drawn.
		if ( null != p )
		{
			button.interactable = p.isSoldout ? false : true;
			storeItem.Refresh(p.itemParam);
		}
	}
	
	public void RefreshRemainingTime(string text)
	{
		storeItem.RefreshRemainingTime(text);
	}

	public void OnDetail()
	{
		if (null != onDetailEventListener)
		{
			onDetailEventListener(dataIndex);
		}
	}

	public void SetItem(OnEventListener handler, OnUpdateEventListener updateHandler, OnDetailEventListener detailHandler = null, Action<GameObject> callback = null)
	{
		// Once wired, later calls only redraw, and the listeners given on the first call stay in
		// place.
		if (isInstantiate)
		{
			RefreshCellView();
			return;
		}
		
		isInstantiate = true;
		onEventListener = handler;
		onUpdateEventListener = updateHandler;
		onDetailEventListener = detailHandler;

		RefreshCellView();
		
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => {
			if(null != callback) callback(this.gameObject);
		});
	}
}
}

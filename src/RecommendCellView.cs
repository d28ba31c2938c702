/*
 * A scroller cell for a recommended store offer that draws a RecommendStoreItem and disables its
 * button while the offer is sold out. SetItem takes three listeners from the owning view. One
 * returns the Param for this cell's dataIndex, one is called every frame with the cell, and one
 * receives the dataIndex from OnDetail. Button clicks pass the cell's GameObject to a callback.
 */
using System;
using Quaretra;
using UnityEngine;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
public class RecommendCellView : EnhancedScrollerCellView
{
		public delegate void OnDetailEventListener(int dataIndex);

		public delegate Param OnEventListener(RecommendCellView view, int dataIndex);
		private OnEventListener onEventListener = null;

		public delegate void OnUpdateEventListener(RecommendCellView view, int dataIndex);
		private OnUpdateEventListener onUpdateEventListener = null;

		private OnDetailEventListener onDetailEventListener = null;

		[SerializeField]
		private bool isInstantiate;

		[SerializeField]
		private ExpandButton button;

		[SerializeField]
		private RecommendStoreItem storeItem;

		protected Param paramBuffer;

		public class Param : IDisposable
		{
				public RecommendStoreItem.Param itemParam;

				public bool isSoldout;
			
				public void Dispose()
				{
						itemParam = null;
						isSoldout = false;
				}
		}

		/// <summary>
		/// Returns the same Param on each call, cleared first, so earlier results are reset.
		/// </summary>
		public Param GetParam()
		{
				if (null == paramBuffer)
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
				onUpdateEventListener(this, dataIndex);
			}
		}

		public override void RefreshCellView()
		{
				if (null != onEventListener)
				{
						Refresh(onEventListener(this, dataIndex));
				}
		}

		/// <summary>
		/// p must not be null, because it is read without a check.
		/// </summary>
		private void Refresh(Param p)
		{
			button.interactable = p.isSoldout ? false : true;
			storeItem.Refresh(p.itemParam);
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
				// After the first call, the stored listeners are kept and this only redraws, which
				// is what happens when the scroller reuses the cell.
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
						if (null != callback) callback(this.gameObject);
				});
		}
}
}

/*
 * Draws one row of the scrolling song list. The cell asks a listener for a Param by its dataIndex
 * and shows the title, lock, event and daily badges and stars from it. SetItem installs the
 * listener and click callback only on the first call; later calls just redraw, so a recycled cell
 * keeps its first handlers. PlayAnim plays the unlock animation and polls it each frame through
 * CoroutineTaskManager, then hides the lock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EnhancedUI.EnhancedScroller;
using System;
using Ext.Unity3D;
using Ext.Async;

namespace Quaretra
{
	/// <summary>
	/// セルの要素
	/// </summary>
	public class SelectMusicListCellView : EnhancedScrollerCellView 
	{
		/// <summary>
		/// cellの表示情報
		/// </summary>
		public class Param : IDisposable
		{
			public int index;
			public string title;
			public int star;
			public bool isLock;
			public bool isAnimPlay;
			public bool isEvent;
			public bool isDaily;
			public bool isSelect;
			public int difficult;

			public void Dispose()
			{
				index = 0;
				title = null;
				star = 0;
				isLock = false;
				isAnimPlay = false;
				isEvent = false;
				isDaily = false;
				isSelect = false;
				difficult = 0;
			}
		}	

		public delegate SelectMusicListCellView.Param OnEventListener( SelectMusicListCellView view, int dataIndex );
		private OnEventListener onEventListener;

		/// <summary>
		/// 独自の表示情報
		/// </summary>
		protected SelectMusicListCellView.Param paramBuffer;
		/// <summary>
		/// Returns the same per-cell Param each time, cleared with Dispose. A caller should fill
		/// and use it before the next call rather than keep it.
		/// </summary>
		public SelectMusicListCellView.Param GetParam()
		{
			//再利用可能なパラメーターがあれば初期化して返す
			if( this.paramBuffer == null )
			{
				this.paramBuffer = new SelectMusicListCellView.Param();
				return this.paramBuffer;
			}
			else
			{
				this.paramBuffer.Dispose();
				return this.paramBuffer;
			}
		}

		[SerializeField]
		private bool isInstantiate;
		[SerializeField]
		private Button button;

		[SerializeField]
		private GameObject lockObj;

		[SerializeField]
		private GameObject eventObj;

		[SerializeField]
		private GameObject dailyObj;

		[SerializeField]
		private Star star;

		[SerializeField]
		private Animation unlockAnim;

		[SerializeField]
		private CanvasGroup lockImage;

		[SerializeField]
		private FlowTitle musicTitle;

		private readonly int basicPosX = -195;
		private readonly int doublePosX = -146;

		private void Awake()
		{
			// Starts false at runtime whatever the serialized value is, so the first SetItem on
			// this instance always installs the listener and click handler.
			isInstantiate = false;
		}
      
		public override void RefreshCellView()
		{
			// Does nothing until SetItem has supplied a listener.
			if( onEventListener != null )
			{
				this.Refresh( onEventListener( this, dataIndex ) );
			}
		}

		/// <summary>
		/// cellを更新します
		/// </summary>
		/// <param name="p"></param>
		private void Refresh(SelectMusicListCellView.Param p)
		{
			// Restores full lock-image opacity, since a reused cell may have been left at another
			// value.
			lockImage.alpha = 1.0f;
			musicTitle.SetText(p.title);

			if(p.isLock)
			{
				lockObj.gameObject.SetActive(true);
				star.gameObject.SetActive(false);
			}
			else
			{
				lockObj.gameObject.SetActive(false);
				star.gameObject.SetActive(true);
			}

			eventObj.gameObject.SetActive(p.isEvent);
			// The daily badge moves to doublePosX only when the event badge is also visible;
			// otherwise it sits at basicPosX.
			if(p.isEvent && p.isDaily)
			{
				dailyObj.transform.SetLocalPositionX(doublePosX);
			}
			else
			{
				dailyObj.transform.SetLocalPositionX(basicPosX);
			}
			dailyObj.gameObject.SetActive(p.isDaily);

			star.Refresh(p.star, true, p.difficult);
		}

		/// <summary>
		/// アンロックアニメ再生
		/// </summary>
		/// <param name="callback"></param>
		public void PlayAnim(Action callback)
		{
			unlockAnim.ForcePlay(true);
			// Unity reports a destroyed object as equal to null, so the coroutine stops once this
			// cell is destroyed. In that case callback never runs.
			CancellableSignal signal =
				new CancellableSignal(() => this == null);
			CoroutineTaskManager.AddTask(
				OnAnimPlay(signal, callback));
		}

		/// <summary>
		/// アイコンとロックのアニメーション
		/// </summary>
		/// <param name="callback"></param>
		/// <returns></returns>
		private IEnumerator OnAnimPlay(CancellableSignal signal, Action callback)
		{
			// The do-while waits at least one frame before checking isPlaying, then keeps waiting
			// until the animation has finished.
			do
			{
				yield return null;
				if(CancellableSignal.IsCanceled(signal))
				{
					yield break;
				}
			}
			while(unlockAnim.isPlaying);

			lockObj.gameObject.SetActive(false);

			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// アイテムを設定します（取得または更新）
		/// </summary>
		/// <param name="handler"></param>
		public void SetItem(SelectMusicListCellView.OnEventListener handler, Action<GameObject> callback = null)
		{
			if(isInstantiate)
			{
				this.RefreshCellView();
				return;
			}
			isInstantiate = true;

			this.onEventListener = handler;
			RefreshCellView();

			button.onClick.RemoveAllListeners();
			// The callback is captured on the first SetItem only; later calls with a different
			// callback do not replace it.
			button.onClick.AddListener(() =>
				{
					if(callback != null)
					{
						callback(gameObject);
					}
				});
		}
	}
}

/*
 * Acts as the EnhancedScroller's data source for the song list. SetSlot stores the row count and
 * the listener that supplies each row's Param, then reloads. GetCellView recycles cells, tags them
 * with their indexes and passes them that listener. Clicking a row stores its index in
 * SelectedIndex and raises EVENT.Item.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
	public class SelectMusicListView : View, IEnhancedScrollerDelegate
	{
		[SerializeField]
		private EnhancedScroller scroller;
		public EnhancedScroller Scroller {
			get{ return this.scroller; }
		}

		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;

		[SerializeField]
		private float space;
		public float Space {
			get{ return this.space; }
		}
      
		/// <summary>
		/// セルの表示情報取得用デリゲート
		/// </summary>
		private SelectMusicListCellView.OnEventListener onEventListener;
		/// <summary>
		/// データ数
		/// </summary>
		private int maxCount;
		/// <summary>
		/// 選択中の曲
		/// </summary>
		private int selectedIndex;
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				selectedIndex = value;
			}
		}
		/// <summary>
		/// イベントID
		/// </summary>
		public enum EVENT
		{
			/// <summary>
			/// アイテムを選択した
			/// </summary>
			Item,
			Unlock,
		}

		private void Awake()
		{
			// Registering as the delegate is what makes the scroller call GetNumberOfCells,
			// GetCellViewSize and GetCellView.
			this.scroller.Delegate = this;
		}

		/// <summary>
		/// スロットを更新します
		/// </summary>
		/// <param name="maxCount"></param>
		/// <param name="eventListener"></param>
		public void SetSlot(int maxCount, SelectMusicListCellView.OnEventListener eventListener)
		{
			// Both values are stored before ReloadData, because the reload reads the count and
			// builds cells with the listener.
			this.maxCount = maxCount;
			this.onEventListener = eventListener;

			this.scroller.ReloadData();
		}

		/// <summary>
		/// スロットを介さずに更新します、表示と要素数が一致しているのを確信できるときだけ使ってください
		/// </summary>
		public void Refresh()
		{
			this.scroller.RefreshActiveCellViews();
		}

		/// <summary>
		/// scroller.ReloadData()を実行した際に
		/// scrollerが自動的に移動してしまう挙動をJumpToDataIndexを使う事で防止する
		/// </summary>
		/// <param name="dataIndex"></param>
		/// <param name="isTween"></param>
		public void JumpToDataIndex(int dataIndex, bool isTween)
		{
			if(dataIndex < 0)
			{
				return;
			}

			// Indexes before the last five snap using the scroller's own snap settings, and tween
			// only when isTween is true. Closer to the end, the position is set straight to the
			// bottom. For example, with maxCount 20, index 15 takes the second branch; with space
			// 100, padding 10 and 10 and a 500 view, the position becomes 2000 + 20 - 500 = 1520.
			if(dataIndex < maxCount - 5)
			{
				var celloffset = scroller.snapJumpToOffset;
				var centeroffset = scroller.snapCellCenterOffset;
				var snaptype = scroller.snapTweenType;
				var tweentime = isTween ? scroller.snapTweenTime : 0.0f;

				this.scroller.JumpToDataIndex(dataIndex, celloffset, centeroffset, true, snaptype, tweentime);
			}
			else
			{
				var rectsize = scroller.ScrollRectSize;
				var padding = scroller.padding;
				this.scroller.ScrollPosition = maxCount * space + padding.top + padding.bottom - rectsize;
			}
		}

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return maxCount;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Every row has the same height, space.
			return space;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			var cellView = this.scroller.GetCellView(cellViewPrefab) as SelectMusicListCellView;
          
			if(cellView != null)
			{
				cellView.name = dataIndex.ToString();
				cellView.dataIndex = dataIndex;
				cellView.cellIndex = cellIndex;
            
				// The lambda reads cellView.dataIndex at click time, so a recycled cell reports
				// the row it currently shows.
				cellView.SetItem(onEventListener, (go) =>
					{
						selectedIndex = cellView.dataIndex;
						this.DoEvent(EVENT.Item);
					});
			}

			return cellView;
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
	/// <summary>
	/// 
	/// <para>한 번에 5개의 셀을 갖는 EnhancedScroller를 사용하기 위해 원래 하나의 Cell을 표현해야하는 View가 
	/// 5개의 Cell을 표현하도록 만들었어.
	/// EnhancedScroller는 RefreshCellView를 호출했을 때만 갱신할 수 있으니
	/// EnhancedScrollerCellView를 상속받았고, dataIndex * 5 같은 형태로 index를 관리하면 끝.
	/// </para>
	/// 
	/// </summary>
	public class InvenSlotCellView : EnhancedScrollerCellView {
		[SerializeField]
		private List<InvenCardView> cards;
		private bool isInstantiate = false;
		/// <summary>
		/// <para>한 줄에 몇 개의 카드를 표시하느냐에 따른 데이타 오프셋</para>
		/// </summary>
		private int termIndex;
		public delegate InvenCardView.Param CardChangedDelegate(int dataIndex, int cardIndex);
		/// <summary>
		/// 셀에 있는 카드 값이 바뀔 때 호출됨
		/// </summary>
		private CardChangedDelegate cardChangedListener;

		/// <summary>
		/// <para>Sets the cell view.</para>
		/// </summary>
		public override void RefreshCellView() {
			if(cardChangedListener != null) {
				for(int i = 0; i < cards.Count; i++) {
					InvenCardView cardView = cards[i];
					// Unassigned slots in the serialized list are skipped, so a row may hold fewer
					// than cards.Count views.
					if(cardView == null) { continue; }

					// The second argument is the card's slot in the row plus termIndex. A null
					// result hides that slot instead of leaving stale data.
					InvenCardView.Param param = cardChangedListener(dataIndex, i + termIndex);
					if(param != null) {
						cardView.Active();
						cardView.Refresh(param);
					}
					else  {
						cardView.Inactive();
					}
				}
			}
		}


		public void SetData(int itemsPerRow, CardChangedDelegate listener, Action<GameObject> callback) {
			if(isInstantiate) {
				RefreshCellView();
				return;
			}
			isInstantiate = false;

			// termIndex is itemsPerRow * dataIndex when itemsPerRow is positive, and 0 otherwise. For
			// example, itemsPerRow 5 and dataIndex 3 give 15, so slots are named 15 to 19.
			termIndex = 0 < itemsPerRow ? itemsPerRow * dataIndex : 0;
			cardChangedListener = listener;
			RefreshCellView();

			for(int i = 0; i < cards.Count; i++) {
				InvenCardView view = cards[i];
				if(view != null && view.Button != null) {
					view.name = string.Format("{0}", i + termIndex);
					// Clearing the listeners first keeps a reused view from firing earlier
					// callbacks as well.
					view.Button.onClick.RemoveAllListeners();
					// The view is captured per loop iteration, so each button reports its own card
					// object.
					view.Button.onClick.AddListener(() => {
						if(callback != null) { callback(view.gameObject); }
					});
				}
			}
		}
	}
}

/*
 * Shows one row of a profile picker grid, holding a fixed list of ProfileItemView slots. The row's
 * first global index, termIndex, is dataIndex times itemsPerRow. For each slot, the
 * changed-listener is asked for the Param at that global index: a null Param hides the slot, and
 * any other Param shows and fills it. SetData also sets the initial selection and wires each
 * toggle to report selections through the callback.
 */
namespace Quaretra {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D.UI;
	using System;

	public class ProfileCellView : EnhancedScrollerCellView {
		[SerializeField]
		private List<ProfileItemView> items;
		[SerializeField]
		private bool isInstantiate;

		private int termIndex;
		private ProfileChangedDelegate profileChangedListener;
		/// <summary>
		/// Receives the row's dataIndex and a global slot index, and returns null when that slot
		/// should be hidden.
		/// </summary>
		public delegate Param ProfileChangedDelegate(int dataIndex, int nationIndex);
		private void Awake() {
			isInstantiate = false;
		}
		public class Param {
			public ProfileItemView.Param profileParam;
		}

		public override void RefreshCellView() {
			if (this.profileChangedListener != null) {
				for (int i = 0; i < items.Count; ++i) {
					var view = this.items[i];
					if (view == null) continue;
					// Each slot maps to a global index i plus termIndex; with 7 per row, slot 3 of
					// row 2 is index 17.
					var param = this.profileChangedListener(this.dataIndex, i + this.termIndex);
					if (param != null) {
						view.Active();
						view.UpdateProfile(param.profileParam);
					} else {
						view.Inactive();
					}
				}
			}
		}
		public void SetData(int itemsPerRow, ProfileChangedDelegate listener, GameObject maskarea, int selectIndex, Action<Toggle> callback) {
			if (this.isInstantiate) {
				this.RefreshCellView();
				return;
			}
			isInstantiate = false;
			// For example, itemsPerRow 7 and dataIndex 2 give termIndex 14, covering indexes 14 to
			// 20; an itemsPerRow of zero or less gives 0.
			termIndex = (0 < itemsPerRow) ? itemsPerRow * this.dataIndex : 0;
			this.profileChangedListener = listener;
			this.RefreshCellView();

			for (int i = 0; i < this.items.Count; i++) {
				var item = this.items[i];
				if (item != null) {
					item.gameObject.name = string.Format("{0}", i + termIndex);
					bool isSel = false;
					// Only the slot whose global index equals selectIndex starts switched on.
					if (i + termIndex == selectIndex) {
						isSel = true;
					}
					var maskRect = maskarea.GetComponent<RectTransform>();
					this.items[i].Init(maskRect, isSel);
					var toggle = item.GetComponent<Toggle>();
					// Clearing the listeners first keeps a reused cell from firing callbacks bound
					// to its earlier data.
					toggle.onValueChanged.RemoveAllListeners();
					toggle.onValueChanged.AddListener((isOn) => {
						item.ShowSelectImage(isOn);
						if (isOn && callback != null) {
							callback(toggle);
						}
					});
				}
			}
		}
	}
}

/*
 * A row of the nation grid. On its first SetData the cell fixes its first absolute index (items
 * per row times its data index), keeps the listener, asks it for each item's data and joins each
 * item's toggle to the ToggleGroup on the given mask area. Later SetData calls only ask the
 * listener again through RefreshCellView. Toggling an item shows its selection mark and hands the
 * toggle to the callback.
 */
namespace Quaretra {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using EnhancedUI.EnhancedScroller;

	/// <summary>
	/// One row of the nation grid, holding several flag items.
	/// </summary>
	public class NationCellView : EnhancedScrollerCellView {
		[SerializeField]
		private List<NationItemView> items;
		[SerializeField]
		private bool isInstantiate;

		private int termIndex;
		private NationChangedDelegate nationChangedListener;
		public delegate Param NationChangedDelegate(int dataIndex, int nationIndex);

		public class Param {
			public NationItemView.Param nationParam;
		}

		/// <summary>
		/// Each item asks the listener for its data by absolute index; a null answer hides it.
		/// </summary>
		public override void RefreshCellView() {
			if (this.nationChangedListener != null) {
				for (int i = 0; i < items.Count; ++i) {
					var view = this.items[i];
					var param = this.nationChangedListener(this.dataIndex, i + this.termIndex);
					if (param != null) {
						view.Active();
						view.UpdateNation(param.nationParam, false);
					} else {
						view.Inactive();
					}
				}
			}
		}

		public void SetData(int itemsPerRow, NationChangedDelegate listener, GameObject maskarea, int selectIndex, Action<Toggle> callback) {
			if (this.isInstantiate) {
				this.RefreshCellView();
				return;
			}
			this.isInstantiate = true;
			// Example: with 7 items per row, row 2 starts at absolute index 14, so its items are
			// 14 to 20.
			termIndex = itemsPerRow * this.dataIndex;
			this.nationChangedListener = listener;
			this.RefreshCellView();

			var group = maskarea.GetComponent<ToggleGroup>();
			for (int i = 0; i < this.items.Count; i++) {
				var item = this.items[i];
				item.gameObject.name = string.Format("{0}", i + termIndex);
				var toggle = item.GetComponent<Toggle>();
				toggle.group = group;
				toggle.isOn = i + termIndex == selectIndex;
				item.ShowSelectImage(toggle.isOn);
				// Only listeners added at run time are removed; ones set in the inspector stay.
				toggle.onValueChanged.RemoveAllListeners();
				toggle.onValueChanged.AddListener((isOn) => {
					item.ShowSelectImage(isOn);
					if (callback != null) {
						callback(toggle);
					}
				});
			}
		}
	}
}

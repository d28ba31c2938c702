/*
 * Fills one scroller row of album buttons from a listener that, given the row's data index and an
 * album's absolute index, returns that album's data or null. SetData works out the row's first
 * absolute index, names each button after it, stores the listener and refreshes. RefreshCellView
 * repeats the listener pass whenever the scroller reuses the row.
 */
namespace Quaretra {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D.Cdn;

	/// <summary>
	/// One row of the card book album list, holding `row` albums; each album button is named with
	/// its absolute index.
	/// </summary>
	public class CardBookAlbumCellView : EnhancedScrollerCellView {
		public delegate Param Listener(int dataIndex, int index);

		public class Param {
			public WWWFile.DownloadPath albumPath;
			public string name;
			public string number;
			public bool isNew;
		}

		[SerializeField] Button[] items;
		[SerializeField] RawImage[] albums;
		[SerializeField] Text[] names;
		[SerializeField] Text[] numbers;
		[SerializeField] GameObject[] news;

		private Listener listener;
		private int termIndex;
		private bool isInstantiate;

		/// <summary>
		/// A null answer from the listener hides that album.
		/// </summary>
		public override void RefreshCellView() {
			if (listener == null) {
				return;
			}
			for (int i = 0; i < items.Length; ++i) {
				// The albums, names, numbers and news arrays are read with the same i as items, so
				// each must be at least as long as items.
				var param = listener(dataIndex, i + termIndex);
				items[i].gameObject.SetActive(param != null);
				if (param != null) {
					WWWManaged.SetCdnTexture(albums[i], param.albumPath);
					names[i].text = param.name;
					numbers[i].text = param.number;
					news[i].SetActive(param.isNew);
				}
			}
		}

		public void SetData(int row, Listener listener, Action<GameObject> callback) {
			// This relies on dataIndex already being set for this row. For example, with row 3,
			// dataIndex 2 and three buttons, termIndex is 6 and the buttons are named "6", "7" and
			// "8".
			termIndex = row * dataIndex;
			for (int i = 0; i < items.Length; ++i) {
				items[i].gameObject.name = (i + termIndex).ToString();
			}
			this.listener = listener;
			RefreshCellView();
			if (isInstantiate) {
				return;
			}
			// Click handlers are bound only once per cell, so the callback given on the first call
			// serves every later click. Each click hands over the button, whose name carries its
			// index.
			isInstantiate = true;
			for (int i = 0; i < items.Length; ++i) {
				var item = items[i];
				item.onClick.RemoveAllListeners();
				item.onClick.AddListener(() => {
					if (callback != null) {
						callback(item.gameObject);
					}
				});
			}
		}
	}
}

/*
 * A news banner cell that loads its image from a download path and forwards button clicks with its
 * GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class LobbyNewsCellView : EnhancedScrollerCellView {
		[SerializeField]
		private Button button;
		
		[SerializeField]
		private RawImage image;

		private bool isInstantiate = false;

		public void SetData(WWWFile.DownloadPath path, Action<GameObject> callback) {
			// The texture is set on every call, because recycled cells show a different path each
			// time.
			image.SetCdnTexture(path, null, null, true, true, null);

			// The click listener is added only once, so the callback from the first call is the
			// one every later click uses.
			if(isInstantiate) { return; }
			isInstantiate = true;

			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => {
				if(callback != null) { callback(gameObject); }
			});
		}
	}
}

// Stand-in for the in-app web view plug-in (namespace Webview; its interfaces stand in src/Webview): keeps which
// root is current, whether it is shown and its page history (for Back). Nothing is drawn or loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Webview
{
	public class WebviewRoot : MonoBehaviour
	{
		readonly List<string> history = new List<string>();
		Action onHide;

		public bool IsShow { get; private set; }
		public bool CanGoBack { get { return history.Count > 1; } }

		/// <summary>Opens the page; on a shown root it is a new page on top of the history.</summary>
		public void Show(string url, Action onHide)
		{
			if (!IsShow) {
				history.Clear();
				this.onHide = onHide;
			}
			history.Add(url);
			IsShow = true;
			var view = GetComponent<IWebviewView>();
			if (view != null) {
				view.SetBtnBackAction(Back);
				view.SetBtnCloseAction(Hide);
				view.SetActiveRoot(true);
			}
		}

		public void Back()
		{
			if (CanGoBack) history.RemoveAt(history.Count - 1);
		}

		public void Hide()
		{
			if (!IsShow) return;
			IsShow = false;
			history.Clear();
			var view = GetComponent<IWebviewView>();
			if (view != null) view.SetActiveRoot(false);
			var callback = onHide;
			onHide = null;
			if (callback != null) callback();
		}
	}

	public static class WebviewManager
	{
		static WebviewRoot root;

		public static WebviewRoot GetRoot() { return root; }
		public static void SetRoot(WebviewRoot webviewRoot) { root = webviewRoot; }

		public static void Show(string url, Action onHide)
		{
			if (root != null) root.Show(url, onHide);
		}
	}
}

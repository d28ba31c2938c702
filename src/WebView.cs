/*
 * Holds the two web view roots and exposes this component through a static Instance set in Awake.
 * Only one live component is reachable at a time.
 */
using UnityEngine;

namespace Quaretra
{
    public class WebView : MonoBehaviour
    {
        public Webview.WebviewRoot basicWebView;
        public Webview.WebviewRoot noticeWebView;
        public static WebView Instance { get; private set; }

        public enum WebViewType
        {
            Basic,
            Notice
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            // Clears the reference only if it still points here, so a newer instance stays
            // registered.
            if (Instance == this)
                Instance = null;
        }
    }
}

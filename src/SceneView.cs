/*
 * Shows and hides a group of canvases together. Each canvas is faded through its CanvasGroup alpha
 * where one exists, or else its Canvas component is switched on or off. After each pass the
 * virtual hooks run, so subclasses can react. The array comes from serialization or from
 * CollectCanvases.
 */
using UnityEngine;

namespace Quaretra
{
    public class SceneView : View
    {
        [SerializeField] private Canvas[] canvases = null;

        public Canvas[] Canvases { get { return canvases; } }

        /// <summary>
        /// Null when no array is assigned or the array is empty.
        /// </summary>
        public Canvas FirstCanvas { get { return Canvases != null && 0 < Canvases.Length ? Canvases[0] : null; } }

        public void CollectCanvases()
        {
            // Replaces the serialized array with every Canvas on this object and its active
            // children.
            canvases = GetComponentsInChildren<Canvas>();
        }

        public void ShowCanvases()
        {
            if (Canvases == null)
                return;

            for (int i = 0, count = Canvases.Length; i < count; ++i)
            {
                var canvas = Canvases[i];

                // Alpha on a CanvasGroup changes visibility while the canvas stays enabled;
                // without a group the canvas itself is toggled.
                var canvasGroup = canvas.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    canvasGroup.alpha = 1.0f;
                else
                    canvas.enabled = true;
            }

            // Runs once after the loop, and only when the array is not null.
            OnShowLayout();
        }

        public void HideCanvases()
        {
            if (Canvases == null)
                return;

            for (int i = 0, count = Canvases.Length; i < count; ++i)
            {
                var canvas = Canvases[i];

                var canvasGroup = canvas.GetComponent<CanvasGroup>();
                if (canvasGroup != null)
                    canvasGroup.alpha = 0.0f;
                else
                    canvas.enabled = false;
            }

            OnHideLayout();
        }

        public virtual void OnShowLayout() { }
        public virtual void OnHideLayout() { }
    }
}

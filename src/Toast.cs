/*
 * Drives one on-screen toast through a static instance. Static Active restarts it, and Update
 * advances it on unscaled time through two phases: a hold of timeLength, then a 0.2 second fade.
 * Complete hides the toast and hands the callback over once. When the toast is touchable, a
 * pointer release cuts the hold short by starting the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Quaretra
{
    public class Toast : View, IPointerUpHandler
    {
        [SerializeField]
        private Image background = null;
        [SerializeField]
        private Text label = null;

        /// <summary>
        /// False until some Toast has run Awake.
        /// </summary>
        public static bool IsActive { get { return instance != null ? instance.isActive : false; } }
        private static Toast instance = null;

        void Awake()
        {
            // Each Awake overwrites the instance, so static calls reach the most recently awoken
            // toast.
            instance = this;
        }

        private bool isActive = false;
        private bool isFade = false;

        private bool isTouchable = false;

        private float timeStart = 0.0f;
        private float timeLength = 0.0f;
        private float progress = 0.0f;

        private System.Action completeCallback = null;

        void Update()
        {
            if (IsActive == false)
                return;

            // Unscaled time keeps the toast running while Time.timeScale is zero. For example,
            // with timeStart 10, timeLength 2 and now 11, progress is 0.5; a zero or negative
            // length jumps straight to 1.
            progress = 0.0f < timeLength ? Mathf.Clamp01((Time.unscaledTime - timeStart) / timeLength) : 1.0f;
            if (isFade)
            {
                // At progress 0.25 in the fade, both graphics draw at alpha 0.75.
                float fadeProgress = 1.0f - progress;
                background.canvasRenderer.SetAlpha(fadeProgress);
                label.canvasRenderer.SetAlpha(fadeProgress);

                // Clamp01 returns exactly 1 once the end time passes, so this equality is reached.
                if (progress == 1.0f)
                    Complete();
            }
            else
            {
                if (progress == 1.0f)
                    Fade();
            }
        }

        public static void Active(string text, bool isTouchable, float timeLength, System.Action callback = null)
        {
            if (instance == null)
                return;

            instance.Active();

            // Calling again while shown restarts the hold phase and replaces any pending callback
            // without running it.
            instance.isActive = true;

            instance.isFade = false;

            instance.isTouchable = isTouchable;

            instance.background.canvasRenderer.SetAlpha(1.0f);
            instance.label.canvasRenderer.SetAlpha(1.0f);
            instance.label.text = text;

            instance.timeStart = Time.unscaledTime;
            instance.timeLength = timeLength;
            instance.progress = 0.0f;

            instance.completeCallback = callback;

        }

        private void Fade()
        {
            isFade = true;

            timeStart = Time.unscaledTime;
            // The fade reuses the progress timer with its own fixed length.
            timeLength = 0.2f;
            progress = 0.0f;
        }

        private void Complete()
        {
            Inactive();

            isActive = false;

            progress = 1.0f;

            if (completeCallback != null)
            {
                System.Action callback = completeCallback;
                // Cleared before the call, so a toast started inside the callback keeps its new
                // callback.
                completeCallback = null;
                callback();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release during the fade resets progress to 0, so the toast returns to full opacity
            // and fades again.
            if (isTouchable)
                Fade();
        }
    }
}

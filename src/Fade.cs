using System.Collections;

using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Screen fade. Out darkens to the colour over the given seconds and stays faded (IsActive)
	/// until In or Close; the screen is locked (SCREEN_LOCK_FADE) while it is active.
	/// </summary>
	public static class Fade
	{
		public delegate void OnDoneCallback();

		public static bool IsActive { get; private set; }
		/// <summary>
		/// 0 = clear, 1 = fully faded.
		/// </summary>
		public static float Alpha { get; private set; }

		private static int serial;

		public static void Out(Color color, float time, OnDoneCallback callback, float delay = 0f)
		{
			SetActive(true);
			Run(1f, time, delay, callback);
		}

		public static void In(Color color, float time, OnDoneCallback callback)
		{
			Run(0f, time, 0f, delegate()
			{
				SetActive(false);
				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Clears the fade at once; a running Out or In stops without calling back.
		/// </summary>
		public static void Close()
		{
			++serial;
			Alpha = 0f;
			SetActive(false);
		}

		private static void Run(float target, float time, float delay, OnDoneCallback callback)
		{
			global::Ext.Unity3D.CoroutineTaskManager.AddTask(Play(++serial, target, time, delay, callback));
		}

		private static IEnumerator Play(int id, float target, float time, float delay, OnDoneCallback callback)
		{
			for (float t = 0f; t < delay; t += Time.unscaledDeltaTime)
			{
				yield return null;
			}
			float from = Alpha;
			for (float t = 0f; t < time && id == serial; t += Time.unscaledDeltaTime)
			{
				Alpha = Mathf.Lerp(from, target, t / time);
				yield return null;
			}
			// A later Out, In or Close takes over, and this one ends without calling back.
			if (id != serial)
			{
				yield break;
			}
			Alpha = target;
			if (callback != null)
			{
				callback();
			}
		}

		private static void SetActive(bool on)
		{
			if (IsActive != on)
			{
				IsActive = on;
				global::Ext.Event.BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_FADE, on);
			}
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Timed waits. Active calls back once after the seconds pass; ActiveWithProgress calls back
	/// every frame until the seconds pass, Complete or Stop. A wait made with isLock locks the
	/// screen (SCREEN_LOCK_WAIT) and counts for IsActive while it runs.
	/// </summary>
	public static class Wait
	{
		public class Data
		{
			public float duration;
			public float elapsed;
			public bool isDone;
		}

		private static readonly List<Data> lockList = new List<Data>();

		public static bool IsActive
		{
			get { return 0 < lockList.Count; }
		}

		public static Data Active(float seconds, bool isLock, Action<Data> callback)
		{
			return Start(seconds, isLock, callback, false);
		}

		public static Data ActiveWithProgress(float seconds, bool isLock, Action<Data> callback)
		{
			return Start(seconds, isLock, callback, true);
		}

		/// <summary>
		/// Ends the wait with no further call back.
		/// </summary>
		public static void Stop(Data data)
		{
			Finish(data);
		}

		/// <summary>
		/// Ends the wait as done, from inside its progress call back; it is not called again.
		/// </summary>
		public static void Complete(Data data)
		{
			Finish(data);
		}

		private static Data Start(float seconds, bool isLock, Action<Data> callback, bool withProgress)
		{
			var data = new Data() { duration = seconds };
			if (isLock)
			{
				lockList.Add(data);
				if (lockList.Count == 1)
				{
					global::Ext.Event.BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_WAIT, true);
				}
			}
			global::Ext.Unity3D.CoroutineTaskManager.AddTask(Run(data, callback, withProgress));
			return data;
		}

		private static IEnumerator Run(Data data, Action<Data> callback, bool withProgress)
		{
			while (!data.isDone)
			{
				yield return null;
				if (data.isDone)
				{
					yield break;
				}
				data.elapsed += Time.unscaledDeltaTime;
				bool timeUp = data.duration <= data.elapsed;
				if (withProgress && callback != null)
				{
					callback(data);
				}
				if (timeUp && !data.isDone)
				{
					Finish(data);
					if (!withProgress && callback != null)
					{
						callback(data);
					}
				}
			}
		}

		private static void Finish(Data data)
		{
			if (data == null || data.isDone)
			{
				return;
			}
			data.isDone = true;
			if (lockList.Remove(data) && lockList.Count == 0)
			{
				global::Ext.Event.BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_WAIT, false);
			}
		}
	}
}

// Stand-in for the maker's NGUI view framework (com.quaretra.project.ngui.NGUIView): a view
// component whose events are bound by id and raised by the view.
using System.Collections.Generic;
using UnityEngine;

namespace com.quaretra.project.ngui
{
	public class NGUIView : MonoBehaviour
	{
		public delegate void EventCallback(int evt, GameObject go);

		readonly Dictionary<int, EventCallback> events = new Dictionary<int, EventCallback>();

		public Transform CachedTransform { get { return transform; } }

		public void AddEvent(int evt, EventCallback callback)
		{
			EventCallback current;
			events.TryGetValue(evt, out current);
			events[evt] = current + callback;
		}

		public void DoEvent(int evt, GameObject go)
		{
			EventCallback callback;
			if (events.TryGetValue(evt, out callback) && null != callback) {
				callback(evt, go);
			}
		}
	}
}

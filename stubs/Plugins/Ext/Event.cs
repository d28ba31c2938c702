// Stand-in for the maker's framework "Ext.Event": keyed broadcast of a value to every listener added under that key.
using System;
using System.Collections.Generic;

namespace Ext.Event {
	public static class BroadcastTunnel<TKey, TValue> {
		static readonly Dictionary<TKey, List<Action<TValue>>> listeners = new Dictionary<TKey, List<Action<TValue>>>();

		public static void Add(TKey key, Action<TValue> listener) {
			if (listener == null) return;
			List<Action<TValue>> list;
			if (!listeners.TryGetValue(key, out list)) listeners.Add(key, list = new List<Action<TValue>>());
			list.Add(listener);
		}

		public static void Remove(TKey key, Action<TValue> listener) {
			List<Action<TValue>> list;
			if (!listeners.TryGetValue(key, out list)) return;
			list.Remove(listener);
			if (list.Count == 0) listeners.Remove(key);
		}

		/// <summary>Calls every listener of the key in the order added; a listener may add or remove listeners
		/// meanwhile (the call goes to the ones present when it began).</summary>
		public static void Notify(TKey key, TValue value = default(TValue)) {
			List<Action<TValue>> list;
			if (!listeners.TryGetValue(key, out list)) return;
			foreach (var listener in list.ToArray()) listener(value);
		}
	}
}

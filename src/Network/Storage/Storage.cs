using System;
using System.Collections.Generic;

namespace Quaretra.Network.Storage
{
	/// <summary>
	/// One table per key and value type pair, filled from the server's or the asset files' lists.
	/// Entries keep the order in which they were added; Find looks them up by key.
	/// </summary>
	public static class Storage<K, V>
	{
		private static LinkedList<KeyValuePair<K, V>> list = new LinkedList<KeyValuePair<K, V>>();
		private static Dictionary<K, LinkedListNode<KeyValuePair<K, V>>> map = new Dictionary<K, LinkedListNode<KeyValuePair<K, V>>>();

		public static bool IsOpened { get; private set; }

		public static int Count
		{
			get { return list.Count; }
		}

		public static LinkedListNode<KeyValuePair<K, V>> First
		{
			get { return list.First; }
		}

		public static IEnumerable<V> Values
		{
			get
			{
				for (var node = list.First; null != node; node = node.Next)
				{
					yield return node.Value.Value;
				}
			}
		}

		/// <summary>
		/// Replaces the whole table with the given values, each keyed by keyOf. group names where
		/// the table comes from ("Asset", "Account", "Storage"); the table does not read it.
		/// </summary>
		public static void Open(IEnumerable<V> values, Func<V, K> keyOf, string group)
		{
			Close();
			if (null != values)
			{
				foreach (V value in values)
				{
					Add(keyOf(value), value);
				}
			}
			IsOpened = true;
		}

		public static void Close()
		{
			list.Clear();
			map.Clear();
			IsOpened = false;
		}

		/// <summary>
		/// A key already in the table keeps its place and takes the new value.
		/// </summary>
		public static void Add(K key, V value)
		{
			LinkedListNode<KeyValuePair<K, V>> node;
			if (map.TryGetValue(key, out node))
			{
				node.Value = new KeyValuePair<K, V>(key, value);
			}
			else
			{
				map.Add(key, list.AddLast(new KeyValuePair<K, V>(key, value)));
			}
		}

		/// <summary>
		/// Returns the default value (null for classes) when the key is not in the table.
		/// </summary>
		public static V Find(K key)
		{
			LinkedListNode<KeyValuePair<K, V>> node;
			return map.TryGetValue(key, out node) ? node.Value.Value : default(V);
		}
	}
}

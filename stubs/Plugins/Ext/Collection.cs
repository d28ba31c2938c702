// Stand-in for the maker's framework "Ext.Collection" / "Ext.Collection.AntiGC": arrays, lists and pools that reuse
// their storage instead of allocating, and a ref-counted cache dictionary with a weight limit.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ext {
	/// <summary>Disposables registered under a tag, disposed together. Nothing in the game registers one, so a tag
	/// never holds anything to dispose.</summary>
	public static class DisposeMap {
		public static void DisposeAllByTag(string tag) { }
	}
}

namespace Ext.Collection.AntiGC {
	/// <summary>An array with a count: grows by doubling, Clear keeps the storage. Index checks are against Count.</summary>
	public class FastArray<T> : IEnumerable<T> {
		T[] items;
		public int Count { get; private set; }

		public FastArray(int capacity, int count = 0) {
			items = new T[Math.Max(Math.Max(capacity, count), 1)];
			Count = count;
		}

		public T this[int index] {
			get { if ((uint)index >= (uint)Count) throw new IndexOutOfRangeException(); return items[index]; }
			set { if ((uint)index >= (uint)Count) throw new IndexOutOfRangeException(); items[index] = value; }
		}

		public void Reserve(int capacity) {
			if (capacity > items.Length) Array.Resize(ref items, capacity);
		}
		/// <summary>Sets Count; new slots hold default values.</summary>
		public void Resize(int count) {
			Reserve(count);
			if (count < Count) Array.Clear(items, count, Count - count);
			Count = count;
		}
		public void Add(T item) {
			if (Count == items.Length) Reserve(items.Length * 2);
			items[Count++] = item;
		}
		public void RemoveAt(int index) {
			if ((uint)index >= (uint)Count) throw new IndexOutOfRangeException();
			--Count;
			if (index < Count) Array.Copy(items, index + 1, items, index, Count - index);
			items[Count] = default(T);
		}
		public void Clear() { Array.Clear(items, 0, Count); Count = 0; }
		public T[] ToArray() { var a = new T[Count]; Array.Copy(items, a, Count); return a; }

		/// <summary>Stable merge sort; it never throws on a comparison that is not consistent (such as a random one).</summary>
		public void Sort(Comparison<T> comparison) {
			if (Count < 2) return;
			T[] temp = new T[Count];
			for (int width = 1; width < Count; width *= 2) {
				for (int lo = 0; lo < Count; lo += 2 * width) {
					int mid = Math.Min(lo + width, Count), hi = Math.Min(lo + 2 * width, Count), a = lo, b = mid, k = lo;
					while (a < mid && b < hi) temp[k++] = comparison(items[b], items[a]) < 0 ? items[b++] : items[a++];
					while (a < mid) temp[k++] = items[a++];
					while (b < hi) temp[k++] = items[b++];
				}
				Array.Copy(temp, items, Count);
			}
		}

		public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; ++i) yield return items[i]; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>FastArray for value types.</summary>
	public class FastValueArray<T> : FastArray<T> where T : struct {
		public FastValueArray(int capacity, int count = 0) : base(capacity, count) { }
	}

	/// <summary>A linked list that keeps removed nodes and reuses them for later adds.</summary>
	public class CachedList<T> : LinkedList<T> {
		readonly Stack<LinkedListNode<T>> cache;
		public CachedList(int capacity) {
			cache = new Stack<LinkedListNode<T>>(capacity);
			for (int i = 0; i < capacity; ++i) cache.Push(new LinkedListNode<T>(default(T)));
		}
		LinkedListNode<T> Take(T value) {
			if (cache.Count == 0) return new LinkedListNode<T>(value);
			var node = cache.Pop();
			node.Value = value;
			return node;
		}
		void Keep(LinkedListNode<T> node) { node.Value = default(T); cache.Push(node); }

		public new LinkedListNode<T> AddLast(T value) { var n = Take(value); base.AddLast(n); return n; }
		public new void Remove(LinkedListNode<T> node) { base.Remove(node); Keep(node); }
		public new void Clear() { while (First != null) Remove(First); }
	}

	/// <summary>At most capacity objects (preallocate of them made up front, the rest on demand); Alloc hands out a
	/// free one (null when all are in use), RemoveAt gives it back. The indexer runs over the objects in use, in the
	/// order handed out.</summary>
	public class FixedPool<T> where T : class {
		readonly List<T> used;
		readonly Stack<T> free;
		readonly Func<FixedPool<T>, T> allocator;
		int made;
		public int Capacity { get; private set; }

		public FixedPool(int capacity, int preallocate, Func<FixedPool<T>, T> allocator) {
			Capacity = capacity;
			this.allocator = allocator;
			used = new List<T>(capacity);
			free = new Stack<T>(capacity);
			for (; made < Math.Min(preallocate, capacity); ++made) free.Push(allocator(this));
		}
		public int Count { get { return used.Count; } }
		public int FreeCount { get { return Capacity - used.Count; } }
		public T this[int index] { get { return used[index]; } }
		public T Alloc() {
			if (used.Count >= Capacity) return null;
			T item;
			if (free.Count > 0) item = free.Pop();
			else { item = allocator(this); ++made; }
			used.Add(item);
			return item;
		}
		public void RemoveAt(int index) { free.Push(used[index]); used.RemoveAt(index); }
	}

	/// <summary>Objects in use in a linked list; freed ones wait in AccessCache for reuse. Capacity is the number of
	/// objects made so far.</summary>
	public class CachedPool<T> {
		readonly LinkedList<T> used = new LinkedList<T>();
		readonly Func<CachedPool<T>, T> allocator;
		public LinkedList<T> AccessCache { get; private set; }
		public int Capacity { get; private set; }

		public CachedPool(int capacity, Func<CachedPool<T>, T> allocator) {
			this.allocator = allocator;
			AccessCache = new LinkedList<T>();
			Reserve(capacity);
		}
		public int Count { get { return used.Count; } }
		public LinkedListNode<T> First { get { return used.First; } }

		public void Reserve(int capacity) {
			for (; Capacity < capacity; ++Capacity) AccessCache.AddLast(allocator(this));
		}
		/// <summary>Moves a cached object (a new one when the cache is empty) to the end of the used list.</summary>
		public LinkedListNode<T> AllocLast() {
			if (AccessCache.Count == 0) Reserve(Capacity + 1);
			var node = AccessCache.First;
			AccessCache.RemoveFirst();
			used.AddLast(node);
			return node;
		}
		public void Remove(LinkedListNode<T> node) { used.Remove(node); AccessCache.AddLast(node); }
		public void Clear() { while (used.First != null) Remove(used.First); }
	}
}

namespace Ext.Collection {
	/// <summary>A cache of values counted by users. Foreground holds every entry by key; an entry whose RefCount
	/// falls to 0 is also queued in Background (oldest first) and is dropped from there when Count passes Capacity
	/// or the summed weight passes WeightCapacity.</summary>
	public class PoolDictionary<TKey, TValue> {
		public class RefData {
			public TKey Key { get; internal set; }
			public TValue Value { get; internal set; }
			public int RefCount { get; internal set; }
			public long Weight { get; internal set; }
			internal LinkedListNode<RefData> backgroundNode;
		}

		readonly Dictionary<TKey, RefData> foreground = new Dictionary<TKey, RefData>();
		readonly LinkedList<RefData> background = new LinkedList<RefData>();

		public int Capacity { get; set; }
		public long WeightCapacity { get; set; }
		public long WeightCurrent { get; private set; }
		/// <summary>Disposes a value when its entry is dropped.</summary>
		public Action<TValue> OnRelease;

		public PoolDictionary(int capacity, long weightCapacity) { Capacity = capacity; WeightCapacity = weightCapacity; }

		public Dictionary<TKey, RefData> Foreground { get { return foreground; } }
		public IEnumerable<RefData> Background { get { return background; } }
		public int Count { get { return foreground.Count; } }
		/// <summary>Entries with at least one user.</summary>
		public int CommitCount { get { return foreground.Count - background.Count; } }

		/// <summary>Adds (or replaces) the entry with one user.</summary>
		public void Add(TKey key, TValue value, long weight) {
			Remove(key);
			foreground.Add(key, new RefData { Key = key, Value = value, Weight = weight, RefCount = 1 });
			WeightCurrent += weight;
			Trim();
		}
		/// <summary>Finds the entry and counts one more user.</summary>
		public bool TryRetain(TKey key, out TValue value) {
			RefData data;
			if (!foreground.TryGetValue(key, out data)) { value = default(TValue); return false; }
			if (data.backgroundNode != null) { background.Remove(data.backgroundNode); data.backgroundNode = null; }
			data.RefCount++;
			value = data.Value;
			return true;
		}
		/// <summary>Counts one user less; an unused entry moves to the background queue.</summary>
		public void Release(TKey key) {
			RefData data;
			if (!foreground.TryGetValue(key, out data) || data.RefCount == 0) return;
			if (--data.RefCount == 0) { data.backgroundNode = background.AddLast(data); Trim(); }
		}
		public bool Remove(TKey key) {
			RefData data;
			if (!foreground.TryGetValue(key, out data)) return false;
			Drop(data);
			return true;
		}
		/// <summary>Drops every unused entry.</summary>
		public void RemoveUnusedAll() { while (background.First != null) Drop(background.First.Value); }
		public void Clear() { foreach (var d in new List<RefData>(foreground.Values)) Drop(d); }

		void Drop(RefData data) {
			if (data.backgroundNode != null) { background.Remove(data.backgroundNode); data.backgroundNode = null; }
			foreground.Remove(data.Key);
			WeightCurrent -= data.Weight;
			if (OnRelease != null) OnRelease(data.Value);
		}
		void Trim() {
			while (background.First != null && (Count > Capacity || WeightCurrent > WeightCapacity)) Drop(background.First.Value);
		}
	}
}

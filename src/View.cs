/*
 * Base for UI views that keeps child views grouped by string tag, plus an event table keyed by
 * hash code. The tag map and its lists are made on first add, and the map goes back to null once
 * its last tag is removed, so every reader checks for null. Lookups are lazy iterators that skip
 * destroyed views and can recurse into each child's own map. UpdateRemovedViews prunes destroyed
 * entries, and IsDoneHierarchy asks IWaitable children whether they are finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public abstract class View : global::Ext.Unity3D.ManagedComponent, IEnumerable<View>, IAnimationEventListener
	{
		/// <summary>
		/// Null until the first add and again whenever the last tag is removed; FindViews hands out
		/// these lists themselves, so changes made through them change the map.
		/// </summary>
		public Dictionary<string, LinkedList<View>> ViewMap
		{
			get;
			private set;
		}
		private LinkedList<View> OpenList (string tag)
		{
			if (ViewMap == null) {	
				ViewMap = new Dictionary<string, LinkedList<View>> ();
			}
			LinkedList<View> views;
			if (ViewMap.TryGetValue (tag, out views) == false) {
				views = new LinkedList<View> ();
				ViewMap.Add (tag, views);
			}
			return views;
		}
		/// <summary>
		/// Skips a view that Unity treats as false, whether null or destroyed. The same view can be
		/// added twice under one tag.
		/// </summary>
		public void AddView (string tag, View view)
		{
			if (view) {
				LinkedList<View> views = OpenList (tag);
				views.AddLast (view);
			}
		}
		/// <summary>
		/// The tag's list is made before any view is checked, so adding nothing still leaves an
		/// empty list under the tag.
		/// </summary>
		public void AddViews (string tag, IEnumerable<View> views)
		{
			LinkedList<View> viewList = OpenList (tag);
			IEnumerator<View> e = views.GetEnumerator ();
			while (e.MoveNext ()) {
				var view = e.Current;
				if (view) {
					viewList.AddLast (view);
				}
			}
		}
		/// <summary>
		/// Removes the first match only; removing a tag's last view also removes the tag, and the
		/// whole map if it was the last one.
		/// </summary>
		public bool RemoveView (string tag, View view)
		{
			if (ViewMap == null) {
				return false;
			}
			LinkedList<View> views;
			if (ViewMap.TryGetValue (tag, out views) && views.Remove (view)) {
				if (views.Count == 0) {
					RemoveViews (tag);
				}
				return true;
			}
			return false;
		}
		public bool RemoveViews (string tag)
		{
			if (ViewMap == null) {
				return false;	
			}
			if (ViewMap.Remove (tag)) {
				if (ViewMap.Count == 0) {
					ViewMap = null;
				}
				return true;
			}

			return false;
		}
		public LinkedList<View> FindViews (string tag)
		{
			if (ViewMap == null) {
				return null;	
			}
			LinkedList<View> views;
			if (ViewMap.TryGetValue (tag, out views)) {
				return views;	
			}
			return null;
		}
		public IEnumerator<View> GetEnumerator ()
		{
			IEnumerator<View> e = Views (false).GetEnumerator ();
			while (e.MoveNext ()) {
				View v = e.Current;
				yield return v;
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
		/// <summary>
		/// Depth first: each live child is followed by its own descendants when withHierarchy is
		/// set, and a destroyed child is skipped along with its subtree. The map must not change
		/// during the walk, since the dictionary's enumerator throws when it does.
		/// </summary>
		public IEnumerable<View> Views (bool withHierarchy = false)
		{
			if (ViewMap != null) {
				var e = ViewMap.Values.GetEnumerator ();
				while (e.MoveNext()) {
					var list = e.Current;
					var elist = list.GetEnumerator ();
					while (elist.MoveNext()) {
						var view = elist.Current;
						if(view)
						{
							yield return view;
							if(withHierarchy)
							{
								var ee = view.Views(true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Recursion passes through views that are not T, so a T nested under a non-T child is
		/// still found.
		/// </summary>
		public IEnumerable<T> Views<T> (bool withHierarchy = false) where T : class
		{
			if (ViewMap != null) {
				var e = ViewMap.Values.GetEnumerator ();
				while (e.MoveNext()) {
					var list = e.Current;
					var elist = list.GetEnumerator ();
					while (elist.MoveNext()) {
						var view = elist.Current;
						if(view)
						{
							if(view is T)
							{
								yield return view as T;
							}
							if(withHierarchy)
							{
								var ee = view.Views<T>(true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Yields the tag's own views with their tagged descendants, then, when recursing, searches
		/// beneath views filed under other tags. Example: root holds A under "x" and A holds B
		/// under "y"; ViewsByTag("y", true) on root skips A and yields B. A missing tag leaves find
		/// null, which equals no list.
		/// </summary>
		public IEnumerable<View> ViewsByTag (string tag, bool withHierarchy = false)
		{
			if (ViewMap != null) {
				LinkedList<View> find;
				if (ViewMap.TryGetValue (tag, out find)) {
					var elist = find.GetEnumerator ();
					while (elist.MoveNext()) {
						var view = elist.Current;
						if(view)
						{
							yield return view;
							if(withHierarchy)
							{
								var ee = view.ViewsByTag(tag, true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
				if(withHierarchy)
				{
					var e = ViewMap.Values.GetEnumerator ();
					while (e.MoveNext()) {
						var list = e.Current;
						if(find == list)
							continue;
						var elist = list.GetEnumerator ();
						while (elist.MoveNext()) {
							var view = elist.Current;
							if(view)
							{
								var ee = view.ViewsByTag(tag, true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Same walk as ViewsByTag, yielding only views of type T while still recursing through the
		/// others.
		/// </summary>
		public IEnumerable<T> ViewsByTag<T> (string tag, bool withHierarchy = false) where T : class
		{
			if (ViewMap != null) {
				LinkedList<View> find;
				if (ViewMap.TryGetValue (tag, out find)) {
					var elist = find.GetEnumerator ();
					while (elist.MoveNext()) {
						var view = elist.Current;
						if(view)
						{
							if(view is T)
							{
								yield return view as T;
							}
							if(withHierarchy)
							{
								var ee = view.ViewsByTag<T>(tag, true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
				if(withHierarchy)
				{
					var e = ViewMap.Values.GetEnumerator ();
					while (e.MoveNext()) {
						var list = e.Current;
						if(find == list)
							continue;
						var elist = list.GetEnumerator ();
						while (elist.MoveNext()) {
							var view = elist.Current;
							if(view)
							{
								var ee = view.ViewsByTag<T>(tag, true).GetEnumerator ();
								while(ee.MoveNext())
								{
									var vie = ee.Current;
									yield return vie;
								}
							}
						}
					}
				}
			}
		}
		#region SUPPORTS. GENERAL UTIL

		/// <summary>
		/// Updates the removed views(Internal Methods).
		/// </summary>
		/// <returns>The removed views.</returns>
		/// <param name="withHierarchy">If set to <c>true</c> with hierarchy.</param>
		public int UpdateRemovedViews (bool withHierarchy = false)
		{
			// Destroyed views are unlinked during the walk, with the next node taken before
			// removal so the walk continues. Emptied tags are removed only after the loop, because
			// changing a dictionary while enumerating it throws. The count adds descendants'
			// removals: two dead children here and one below return 3.
			if (ViewMap == null) {
				return 0;
			}
			int count = 0;
			LinkedList<string> removeTags = null;
			LinkedList<View> list;
			LinkedListNode<View> node;
			LinkedListNode<View> next;
			var e = ViewMap.GetEnumerator ();
			while (e.MoveNext()) {
				var pair = e.Current;
				list = pair.Value;
				node = list.First;
				while (node != null) {
					var view = node.Value;
					if (!view) {
						next = node;
						node = node.Next;
						list.Remove (next);
						count++;
						if (list.Count == 0) {
							if (removeTags == null) {
								removeTags = new LinkedList<string> ();
							}
							removeTags.AddLast (pair.Key);
						}
					} else {
						node = node.Next;
						if(withHierarchy)
						{
							count += view.UpdateRemovedViews(true);
						}
					}
				}
			}
			if (removeTags != null) {
				var ee = removeTags.GetEnumerator ();
				while(ee.MoveNext())
				{
					var tag = ee.Current;
					ViewMap.Remove (tag);
				}
				if (ViewMap.Count == 0) {
					ViewMap = null;
				}
			}
			return count;
		}
		/// <summary>
		/// Value indicating whether this instance is done with waitable view(hierarchy).
		/// </summary>
		/// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
		public bool IsDoneHierarchy 
		{
			// Checks direct children only, since withHierarchy is false, and is true when no child
			// implements IWaitable.
			get {
				IEnumerator<global::Ext.IWaitable> ie = Views <global::Ext.IWaitable> (false).GetEnumerator ();
				while (ie.MoveNext ()) {
					var view = ie.Current;
					if (false == view.IsDone) {
						return false;
					}
				}
				return true;
			}
		}
		#endregion

		#region SUPPORTS. EVENT HANDLER

		/// <summary>
		/// Keyed by the key's GetHashCode, so keys of different types with equal hash codes share
		/// one entry.
		/// </summary>
		public Dictionary<int, Action<int, object>> Events { get; set; }
		/// <summary>
		/// Does nothing when no handler is bound; the handler receives the hash, not the key
		/// itself.
		/// </summary>
		public void DoEvent<T>(T key, object go = null)
		{
			if (Events != null) {
				Action<int, object> e;
				var hash = key.GetHashCode();
				if (Events.TryGetValue (hash, out e)) {
					if(e != null)
					{e(hash, go);}
				}
			}
		}
		/// <summary>
		/// Dictionary.Add throws if the key is already bound, so remove it first to rebind.
		/// </summary>
		public void BindEvent<T>(T key, Action<int, object> action)
		{
			if (Events == null) {
				Events = new Dictionary<int, Action<int, object>>();
			}
			Events.Add (key.GetHashCode(), action);
		}
		/// <summary>
		/// Drops the table back to null once it empties, as ViewMap does.
		/// </summary>
		public bool RemoveEvent<T>(T key)
		{
			if (Events != null) {
				bool removed = Events.Remove(key.GetHashCode());
				if(Events.Count == 0)
				{
					Events = null;
				}
				return removed;
			}
			return false;
		}
		public Action<int, object> FindEvent<T>(T key)
		{
			if (Events != null) {
				Action<int, object> e;
				if(Events.TryGetValue(key.GetHashCode(), out e))
				{
					return e;
				}
			}
			return null;
		}
		/// <summary>
		/// Does nothing by default; subclasses override it to react to animation events.
		/// </summary>
		public virtual void OnEventAnimation(string param)
		{}
		#endregion


	}
}

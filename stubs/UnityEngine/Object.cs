// Stand-in for the Unity engine: UnityEngine.Object with Unity's null semantics, Destroy, Instantiate (copies a
// GameObject tree with its components) and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId;
		readonly int id = ++nextId;
		string objName;
		internal bool destroyed;

		public string name {
			get { return this is Component c && (object)c.go != null ? c.go.objName : objName; }
			set { if (this is Component c && (object)c.go != null) c.go.objName = value; else objName = value; }
		}
		public int GetInstanceID() { return id; }
		public override string ToString() { return (object)this == null || destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroy happens at the end of the frame (or after t seconds); the object stays usable until then.
		public static void Destroy(Object obj, float t = 0f) {
			if (IsNull(obj)) return;
			Player.QueueDestroy(obj, Time.time + t);
		}
		/// <summary>
		/// For a child object this marks its root, whereas Unity's DontDestroyOnLoad only works on
		/// root GameObjects and components on them.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		/// <summary>
		/// worldPositionStays is not read here, whereas in Unity true keeps the original's world
		/// position under the new parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
			return (T)Clone(original, parent);
		}

		static Object Clone(Object original, Transform parent) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.go;
			if (srcGo == null) {
				var copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(srcGo, parent, map);
			root.objName = srcGo.objName + "(Clone)";
			foreach (var kv in map.ToList()) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
			root.Activate();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.objName, src.transform is RectTransform);
			map[src] = go;
			go.activeSelfValue = src.activeSelfValue;
			go.tag = src.tag;
			var t = go.transform;
			t.CopyFrom(src.transform);
			map[src.transform] = t;
			if (parent != null) t.SetParentRaw(parent);
			foreach (var c in src.components) {
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children) CloneTree(child.go, t, map);
			return go;
		}

		// Copies the fields Unity would serialise (public or [SerializeField], and the engine's own state), pointing
		// references into the copied tree at their copies; arrays and lists get new containers, events start empty.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			for (var type = src.GetType(); type != typeof(Component); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool engine = type.Assembly == typeof(Object).Assembly;
					if (f.IsNotSerialized && !engine || !engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true) || f.IsInitOnly) continue;
					var v = f.GetValue(src);
					if (v is Events.UnityEventBase) continue;
					f.SetValue(dst, CopyValue(v, map));
				}
			dst.AfterCopy();
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a) {
				var na = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) nl.Add(CopyValue(x, map));
				return nl;
			}
			// Other class values, such as nested plain objects, are shared with the source rather
			// than copied, while Unity gives the copy its own instance of each serialisable class
			// field.
			return v;
		}
	}
}

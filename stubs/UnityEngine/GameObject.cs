// Stand-in for the Unity engine: GameObject, a named holder of components with an active flag and a place in the
// Transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal int sceneHandle;
		Transform tr;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rect) {
			this.name = name;
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			components.Add(tr);
			sceneHandle = SceneManagement.SceneManager.activeHandle;
			Player.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return activeSelfValue && (tr.parent == null || tr.parent.go.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (value == activeSelfValue || destroyed) return;
			bool parentActive = tr.parent == null || tr.parent.go.activeInHierarchy;
			if (!value && parentActive) Deactivate();
			activeSelfValue = value;
			if (value && parentActive) Activate();
		}

		// Runs Awake/OnEnable for the components of this tree that are now active in the hierarchy.
		internal void Activate() {
			if (!activeInHierarchy) return;
			foreach (var c in components.ToArray()) if (c is Behaviour b) b.OnActivated();
			foreach (var child in tr.children.ToArray()) child.go.Activate();
		}
		internal void Deactivate() {
			if (!activeSelfValue) return;
			foreach (var c in components.ToArray()) if (c is Behaviour b) b.OnDeactivated();
			foreach (var child in tr.children.ToArray()) child.go.Deactivate();
		}

		internal void ReplaceTransform(Transform t) {
			t.go = this;
			t.CopyFrom(tr);
			if (tr.parent != null) tr.parent.children[tr.parent.children.IndexOf(tr)] = t;
			t.parentValue = tr.parent;
			t.children.AddRange(tr.children);
			foreach (var c in t.children) c.parentValue = t;
			components[components.IndexOf(tr)] = t;
			tr.destroyed = true;
			tr = t;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return tr;
			if (type == typeof(RectTransform)) {
				if (!(tr is RectTransform)) ReplaceTransform(new RectTransform());
				return tr;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			if (c.NeedsRectTransform && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
			c.go = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy) b.OnActivated();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		IEnumerable<GameObject> Tree(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in tr.children.ToArray()) foreach (var g in child.go.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) {
			var list = new List<T>();
			for (var t = tr; t != null; t = t.parent) if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents<T>());
			return list.ToArray();
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }

		// Finds an active object by name, or by path ("A/B/C") from a root.
		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var r in Player.objects.ToArray())
					if (!r.destroyed && r.tr.parent == null && r.name == parts[0]) {
						var t = parts.Length > 1 ? r.tr.Find(parts[1]) : r.tr;
						if (t != null && t.go.activeInHierarchy) return t.go;
					}
				return null;
			}
			return Player.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}
	}
}

// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages such as Awake, OnEnable, Start,
// Update found by reflection at any access level; coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		internal virtual bool NeedsRectTransform { get { return false; } }
		internal virtual void AfterCopy() { }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		bool enabledValue = true;
		internal bool awoken, started, enableRan;

		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				if (go == null || !awoken || !go.activeInHierarchy) return;
				if (value && !enableRan) { enableRan = true; SendMessage("OnEnable"); }
				else if (!value && enableRan) { enableRan = false; SendMessage("OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && go != null && go.activeInHierarchy; } }

		internal void OnActivated() {
			if (!awoken) { awoken = true; SendMessage("Awake"); }
			if (enabledValue && !enableRan && !destroyed && go.activeInHierarchy) { enableRan = true; SendMessage("OnEnable"); }
		}
		internal void OnDeactivated() {
			if (enableRan) { enableRan = false; SendMessage("OnDisable"); }
			Coroutines.StopAll(this);
		}
		internal override void AfterCopy() { awoken = started = enableRan = false; }
		internal virtual void SendMessage(string message) { }
	}

	public class MonoBehaviour : Behaviour {
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// The most derived method of that name taking no argument.
		static MethodInfo FindMessage(Type type, string name) {
			lock (messages) {
				if (messages.TryGetValue((type, name), out var m)) return m;
				for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.ContainsGenericParameters) { m = mi; break; }
				return messages[(type, name)] = m;
			}
		}

		// Calls a Unity message on this component if its class has one; an exception is logged, as Unity does.
		internal override void SendMessage(string message) {
			var m = FindMessage(GetType(), message);
			if (m == null) return;
			try {
				var r = m.Invoke(this, null);
				// Any message whose method returns an IEnumerator is run as a coroutine here,
				// Awake and OnEnable included, whereas Unity does not run Awake as a coroutine.
				if (r is IEnumerator e) StartCoroutine(e);
			} catch (TargetInvocationException ex) {
				Debug.LogException(ex.InnerException);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (go == null || !go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
	}
}

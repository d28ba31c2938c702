// Stand-in for the Unity engine: Transform and RectTransform, the parent/children hierarchy with local position,
// scale and angles (no rotation maths: world values add up along the parents).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		internal virtual void CopyFrom(Transform t) { localPosition = t.localPosition; localScale = t.localScale; localEulerAngles = t.localEulerAngles; }

		public Transform parent { get { return parentValue; } set { SetParent(value); } }
		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
		public Vector3 position {
			// World position here ignores the parents' rotation, unlike Unity, which rotates the
			// local position by each parent's rotation before adding it.
			get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
			set { localPosition = parentValue == null ? value : Vector3.Unscale(value - parentValue.position, parentValue.lossyScale); }
		}
		public Vector3 eulerAngles {
			// The angles are summed without wrapping, so they can leave the 0 to 360 range, which
			// Unity's eulerAngles always stay within.
			get { return parentValue == null ? localEulerAngles : parentValue.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parentValue == null ? value : value - parentValue.eulerAngles; }
		}
		public void Translate(Vector3 translation) { position += translation; }

		internal void SetParentRaw(Transform p) {
			parentValue?.children.Remove(this);
			parentValue = p;
			p?.children.Add(this);
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			for (var t = p; t != null; t = t.parentValue) if (t == this) throw new InvalidOperationException("A transform can't be its own ancestor.");
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale, angles = eulerAngles;
			SetParentRaw(p);
			if (p != null) go.keepOnLoad = false;
			if (worldPositionStays) {
				position = pos;
				localScale = p == null ? scale : Vector3.Unscale(scale, p.lossyScale);
				eulerAngles = angles;
			}
			if (wasActive && !go.activeInHierarchy) go.Deactivate();
			else if (!wasActive && go.activeInHierarchy) go.Activate();
		}

		public void SetSiblingIndex(int index) {
			// A root transform keeps its place here, whereas Unity also reorders root objects
			// among the roots of their scene.
			if (parentValue == null) return;
			var list = parentValue.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// Finds a descendant by name or by a relative path "a/b/c" (inactive children included).
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		internal override void CopyFrom(Transform t) {
			base.CopyFrom(t);
			if (t is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
		}

		Rect ParentRect { get { return parentValue is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

		// The rectangle in local space: anchors stretch it over the parent's rectangle, sizeDelta adds to that.
		public Rect rect {
			get {
				var pr = ParentRect;
				float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * pr.width, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * pr.height;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		Vector2 AnchorReference {
			get {
				var pr = ParentRect;
				return new Vector2(pr.x + Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x) * pr.width, pr.y + Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y) * pr.height);
			}
		}
		public Vector2 anchoredPosition {
			get { return (Vector2)localPosition - AnchorReference; }
			set { var p = value + AnchorReference; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D {
			get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
	}
}

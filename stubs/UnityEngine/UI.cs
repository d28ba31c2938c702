// Stand-in for the Unity engine: the UI components. Nothing is drawn; each keeps its values, fires its events when
// a value changes, and sizes itself plainly where a layout asks for it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
		public virtual void SetNativeSize() { }
		public virtual void SetAllDirty() { }

		// Moves the renderer's alpha to the target over the duration (at once when the object is inactive).
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
			if (fade != null) StopCoroutine(fade);
			fade = null;
			if (duration <= 0f || !isActiveAndEnabled) canvasRenderer.SetAlpha(alpha);
			else fade = StartCoroutine(Fade(canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
		}
		Coroutine fade;
		IEnumerator Fade(float from, float to, float duration, bool unscaled) {
			for (float t = 0f; t < duration; t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime) {
				canvasRenderer.SetAlpha(Mathf.Lerp(from, to, t / duration));
				yield return null;
			}
			canvasRenderer.SetAlpha(to);
		}
	}
	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		// No font here: each character counts half the font size wide, each line the font size high.
		public virtual float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }
		public virtual float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize; } }
	}

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
		float fill = 1f;
		public override void SetNativeSize() {
			var t = sprite ? sprite.texture : null;
			// The size here is the whole texture's, whereas Unity takes the sprite's own rectangle
			// scaled by its pixels per unit, so a sprite cut from a larger texture comes out
			// bigger here.
			if (t) rectTransform.sizeDelta = new Vector2(t.width, t.height);
		}
	}

	public class RawImage : MaskableGraphic {
		public Texture texture { get; set; }
		public override void SetNativeSize() {
			if (texture) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		/// <summary>
		/// Nothing in this stub invokes onClick, and interactable holds nothing back; in Unity a
		/// click on an interactable button raises it.
		/// </summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool on;
		ToggleGroup groupValue;
		public ToggleGroup group {
			get { return groupValue; }
			set {
				groupValue?.toggles.Remove(this);
				groupValue = value;
				if (value == null) return;
				value.toggles.Add(this);
				if (on) value.NotifyToggleOn(this);
			}
		}
		public bool isOn {
			get { return on; }
			set {
				if (on == value) return;
				if (!value && groupValue != null && !groupValue.allowSwitchOff && !groupValue.toggles.Any(t => t != this && t.on)) return;
				on = value;
				if (value) groupValue?.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		internal override void AfterCopy() { base.AfterCopy(); var g = groupValue; groupValue = null; group = g; }
	}

	public class ToggleGroup : UIBehaviour {
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal bool allowSwitchOff;
		internal void NotifyToggleOn(Toggle toggle) {
			foreach (var t in toggles.ToArray()) if (t != toggle && t.isOn) { bool keep = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = keep; }
		}
	}

	public class InputField : Selectable {
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		/// <summary>
		/// Nothing here ever raises onEndEdit, which Unity raises when the user finishes editing
		/// the field.
		/// </summary>
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public Graphic placeholder { get; set; }
		public int characterLimit { get; set; }
		string value = "";
		public string text {
			get { return value; }
			set {
				var v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == this.value) return;
				this.value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable {
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float size { get; set; } = 0.2f;
		float v;
		public float value { get { return v; } set { value = Mathf.Clamp01(value); if (v == value) return; v = value; onValueChanged.Invoke(value); } }
	}

	// Scrolling moves the content inside the viewport; the normalized positions are worked out from their rectangles.
	public class ScrollRect : UIBehaviour {
		/// <summary>
		/// Unity's Unrestricted member (0) is not offered here.
		/// </summary>
		public enum MovementType { Elastic = 1, Clamped = 2 }
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }

		RectTransform View { get { return (RectTransform)transform; } }
		float GetNormalized(int axis) {
			if (!content) return 0f;
			float viewMin = View.rect.xMin, viewSize = View.rect.width, cMin = content.localPosition.x + content.rect.xMin, cSize = content.rect.width;
			if (axis == 1) { viewMin = View.rect.yMin; viewSize = View.rect.height; cMin = content.localPosition.y + content.rect.yMin; cSize = content.rect.height; }
			float hidden = cSize - viewSize;
			return hidden > 0f ? (viewMin - cMin) / hidden : (viewMin > cMin ? 1f : 0f);
		}
		void SetNormalized(int axis, float value) {
			if (!content) return;
			var r = content.rect;
			float hidden = axis == 0 ? r.width - View.rect.width : r.height - View.rect.height;
			float min = (axis == 0 ? View.rect.xMin - r.xMin : View.rect.yMin - r.yMin) - value * Mathf.Max(hidden, 0f);
			var p = content.localPosition;
			if (axis == 0) p.x = min; else p.y = min;
			if (content.localPosition == p) return;
			content.localPosition = p;
			if (axis == 0 && horizontalScrollbar) horizontalScrollbar.value = value;
			if (axis == 1 && verticalScrollbar) verticalScrollbar.value = value;
			onValueChanged.Invoke(normalizedPosition);
		}
		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }
		public Vector2 normalizedPosition {
			get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
			set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
		}
	}

	public class LayoutElement : UIBehaviour {
		public float minHeight { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	// Its fit modes come from the prefab, which is not built here: the layout calls leave the size as it is.
	public class ContentSizeFitter : UIBehaviour {
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class CanvasScaler : UIBehaviour {
		/// <summary>
		/// Unity also offers Expand and Shrink, which this enum lacks.
		/// </summary>
		public enum ScreenMatchMode { MatchWidthOrHeight }
		public ScreenMatchMode screenMatchMode { get; set; }
	}
}

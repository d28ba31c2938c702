// Stand-in for the maker's framework "Ext.Unity3D.UI" (sprite lists, gradient, accordion toggle) and the size and
// alpha helpers it adds to uGUI types.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ext.Unity3D.UI {
	/// <summary>A list of sprites set up in the editor, picked by index.</summary>
	public class SpritesComponent : MonoBehaviour {
		[Serializable]
		public class SpriteCache {
			public Sprite sprite;
		}

		[SerializeField] SpriteCache[] sprites = new SpriteCache[0];
		public SpriteCache[] Sprites { get { return sprites; } set { sprites = value ?? new SpriteCache[0]; } }

		/// <summary>The entry at index, or null when out of range.</summary>
		public SpriteCache GetSpriteCache(int index) { return 0 <= index && index < sprites.Length ? sprites[index] : null; }
		public Sprite GetSprite(int index) { var c = GetSpriteCache(index); return c != null ? c.sprite : null; }
		/// <summary>By an enum or number key, taken as its integer value.</summary>
		public Sprite GetSprite<T>(T key) { return GetSprite(Convert.ToInt32(key)); }
	}

	/// <summary>Two-colour vertical gradient on a graphic (colours only; nothing is drawn here).</summary>
	public class UIGradient : MonoBehaviour {
		public Color m_color1 = Color.white;
		public Color m_color2 = Color.white;
	}

	public static class UIExtensions {
		public static float GetWidth(this RectTransform t) { return t.rect.width; }
		public static float GetHeight(this RectTransform t) { return t.rect.height; }
		/// <summary>Sets the size, keeping anchors, by changing sizeDelta.</summary>
		public static void SetSize(this RectTransform t, Vector2 size) {
			var now = t.rect.size;
			t.sizeDelta += size - now;
		}
		public static void SetWidth(this RectTransform t, float width) { SetSize(t, new Vector2(width, t.rect.height)); }
		public static void SetHeight(this RectTransform t, float height) { SetSize(t, new Vector2(t.rect.width, height)); }

		/// <summary>Places the rect (local position) with one edge on the given line and the other axis centred on the
		/// given value: SetLeftPosition((x, y)) puts its left edge at x and its middle at y.</summary>
		public static void SetLeftPosition(this RectTransform t, Vector2 pos) { Place(t, pos.x + t.rect.width * t.pivot.x, pos.y + t.rect.height * (t.pivot.y - 0.5f)); }
		public static void SetRightPosition(this RectTransform t, Vector2 pos) { Place(t, pos.x - t.rect.width * (1f - t.pivot.x), pos.y + t.rect.height * (t.pivot.y - 0.5f)); }
		public static void SetBottomPosition(this RectTransform t, Vector2 pos) { Place(t, pos.x + t.rect.width * (t.pivot.x - 0.5f), pos.y + t.rect.height * t.pivot.y); }
		public static void SetTopPosition(this RectTransform t, Vector2 pos) { Place(t, pos.x + t.rect.width * (t.pivot.x - 0.5f), pos.y - t.rect.height * (1f - t.pivot.y)); }
		static void Place(RectTransform t, float x, float y) { t.localPosition = new Vector3(x, y, t.localPosition.z); }

		public static void SetAlpha(this Graphic graphic, float alpha) { var c = graphic.color; c.a = alpha; graphic.color = c; }

		/// <summary>Shows the entry's sprite texture on the raw image (nothing when the entry is empty).</summary>
		public static void SetSprite(this RawImage image, SpritesComponent.SpriteCache cache) {
			image.texture = cache != null && cache.sprite ? cache.sprite.texture : null;
		}
	}
}

namespace Ext.Unity3D {
	/// <summary>A toggle whose LayoutElement folds to its minHeight when off and takes its full height (preferred
	/// height unset) when on.</summary>
	public class UIAccordionElement : Toggle {
		/// <summary>Applies the current isOn now and keeps following it.</summary>
		public void SetAccordion() {
			Apply(isOn);
			onValueChanged.RemoveListener(Apply);
			onValueChanged.AddListener(Apply);
		}
		void Apply(bool on) {
			var layout = GetComponent<LayoutElement>();
			if (layout) layout.preferredHeight = on ? -1f : layout.minHeight;
		}
	}
}

/*
 * Extends the UI Button with null-tolerant accessors for its label, icon, price and background
 * image. Missing references make the setters do nothing and the getters return an empty string,
 * white or null. Colour types and the active or inactive look all replace the same background
 * sprite, so the last call wins.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Button with a label, an optional icon and price, and sprites for its colour types and its
	/// active and inactive looks.
	/// </summary>
	public class ExpandButton : Button
	{
		/// <summary>
		/// The enum values index typeSprites and typeTextColors: Blue 0, Cyan 1 and Sky 2.
		/// </summary>
		public enum ButtonType
		{
			Blue,
			Cyan,
			Sky,
		}

		#region EDITOR
		[SerializeField] Text label;
		[SerializeField] Image icon;
		[SerializeField] Text price;
		[SerializeField] Image basics;
		[SerializeField] Sprite[] typeSprites;
		[SerializeField] Color[] typeTextColors;
		[SerializeField] Sprite activeSprite;
		[SerializeField] Sprite inActiveSprite;
		#endregion

		/// <summary>
		/// Label and Icon expose the raw references, which may be null, unlike the guarded
		/// properties below.
		/// </summary>
		public Text Label { get { return label; } }
		public Image Icon { get { return icon; } }

		public RectTransform CachedRectTransform
		{
			get { return (RectTransform)transform; }
		}

		public string Text
		{
			get { return label != null ? label.text : string.Empty; }
			set { if (label != null) label.text = value; }
		}

		public string Price
		{
			get { return price != null ? price.text : string.Empty; }
			set { if (price != null) price.text = value; }
		}

		public Color TextColor
		{
			get { return label != null ? label.color : Color.white; }
			set { if (label != null) label.color = value; }
		}

		public Color IconColor
		{
			get { return icon != null ? icon.color : Color.white; }
			set { if (icon != null) icon.color = value; }
		}

		public bool IconVisible
		{
			get { return icon != null && icon.gameObject.activeSelf; }
			set { if (icon != null) icon.gameObject.SetActive(value); }
		}

		public Sprite IconSprite
		{
			get { return icon != null ? icon.sprite : null; }
			set { if (icon != null) icon.sprite = value; }
		}

		public Sprite BasicsSprite
		{
			get { return basics != null ? basics.sprite : null; }
			set { if (basics != null) basics.sprite = value; }
		}

		/// <summary>
		/// Takes the type's sprite, and its text colour unless withTextColor is false.
		/// </summary>
		public void SetButtonType(ButtonType type, bool withTextColor = true)
		{
			int index = (int)type;
			// An index past an array's end leaves that look unchanged. For example, Sky (2) with
			// only two sprites keeps the current sprite, but it still takes the colour if
			// typeTextColors has three entries.
			if (typeSprites != null && index < typeSprites.Length)
			{
				BasicsSprite = typeSprites[index];
			}
			if (withTextColor && typeTextColors != null && index < typeTextColors.Length)
			{
				TextColor = typeTextColors[index];
			}
		}

		/// <summary>
		/// This puts activeSprite over any type sprite set earlier. InActiveButtonImage does the
		/// same with inActiveSprite.
		/// </summary>
		public void ActiveButtonImage()
		{
			BasicsSprite = activeSprite;
		}

		public void InActiveButtonImage()
		{
			BasicsSprite = inActiveSprite;
		}
	}
}

using Ext.Unity3D.UI;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// User level: the star icon of its type, the level number and the title.
	/// </summary>
	public class UserLevelView : View
	{
		#region EDITOR
		[SerializeField] Image icon;
		[SerializeField] SpritesComponent iconSprites;
		[SerializeField] Text level;
		[SerializeField] Text title;
		[SerializeField] float space = 4f;
		#endregion

		public void SetData(short starType, short value, string titleText)
		{
			icon.sprite = iconSprites.GetSprite<short>(starType);
			level.text = value.ToString();
			title.text = titleText;
			title.gameObject.SetActive(!string.IsNullOrEmpty(titleText));
		}

		/// <summary>
		/// Puts the level text right after the icon.
		/// </summary>
		public void ResetIconTextPosition()
		{
			var iconRect = icon.rectTransform;
			var levelRect = level.rectTransform;
			levelRect.anchoredPosition = new Vector2(iconRect.anchoredPosition.x + iconRect.sizeDelta.x + space, levelRect.anchoredPosition.y);
		}
	}
}

/*
 * Full-screen background view that passes itself to AddView under the name background, starts
 * hidden and shows either the texture stored by SetImage or the first sprite of backgroundSprites
 * when UpdateImage is called. It also toggles an optional cover image, and CoverVisible reads
 * false when no cover is assigned.
 */
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class BackgroundImage : View
	{
		public static BackgroundImage Instance { get; private set; } = null;

		[SerializeField]
		RawImage background = null;
		[SerializeField]
		SpritesComponent backgroundSprites = null;
		[SerializeField]
		Texture2D saveTexture = null;

		// 真っ暗にするリソースが出来るまでの概要がわからないので今のうちに（ここでいいのか不明）
		[SerializeField]
		Image cover = null;
		public bool CoverVisible
		{
			get { return cover != null ? cover.gameObject.activeSelf : false; }
			set
			{
				if (cover != null) {
					cover.gameObject.SetActive(value);
				}
			}
		}

		void Awake()
		{
			Instance = this;
			AddView("background", this);
		}

		void Start()
		{
			Inactive();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		//　画像のセット用
		public void SetImage(Texture2D texture)
		{
			saveTexture = texture;
		}

		/// <summary>
		/// SetImage only stores the texture, so nothing appears until this runs. With isDefault
		/// set, sprite 0 is shown and the stored texture is left unused.
		/// </summary>
		public void UpdateImage(bool isDefault = false)
		{
			Active();
			if (isDefault) {
				background.SetSprite(backgroundSprites.GetSpriteCache(0));
				return;
			}
			background.texture = saveTexture;
		}
	}
}

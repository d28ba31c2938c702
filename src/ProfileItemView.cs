/*
 * Shows one selectable profile image. Init joins the toggle to a ToggleGroup found on the given
 * mask area and keeps the select highlight in step with the toggle. UpdateProfile loads the image
 * from a CDN path and, when the Param is marked gray, switches to a gray stencil material at 30
 * percent alpha and shows the lock and background overlays. Without a Param, the image falls back
 * to the empty texture.
 */
namespace Quaretra {
	using UnityEngine;
	using UnityEngine.UI;
	using Ext;
	using Ext.Unity3D;
	using Ext.Unity3D.UI;
	using Ext.Async;
	using Ext.String;
	using System;
	using Ext.Unity3D.Cdn;

	public class ProfileItemView : View {
		public class Param : IDisposable {
			public WWWFile.DownloadPath imagePath;
			public bool selected;
			public Vector2 size;
			public bool isStencilGray = false;
			public bool isSetBorder = true;

			public Param() {

			}
			public virtual void Dispose() {
				this.imagePath = null;
				this.selected = false;
				this.size = default(Vector2);
				// Dispose sets isSetBorder to false even though a new Param starts with it true.
				this.isSetBorder = false;
				this.isStencilGray = false;
			}
		}

		[SerializeField]
		private Toggle toggle;
		[SerializeField]
		private Image backgroundImage;
		[SerializeField]
		private Image lockImage;
		[SerializeField]
		private RawImage profileImage;
		public RawImage ProfileImage {
			get { return profileImage; }
		}
		[SerializeField]
		private Texture2D emptyTexture;
		[SerializeField]
		private Image selectImage;
		[SerializeField]
		private Material materialGrayStencil;
		private Color basicColor = new Color(1, 1, 1, 1);
		private Color grayColor = new Color(1, 1, 1, 0.3f);
		[SerializeField]
		private Image border;
		[SerializeField]
		private SpritesComponent borderSprites;

		/// <summary>
		/// Taking the ToggleGroup from the mask area lets that group keep only one profile in it
		/// switched on at a time.
		/// </summary>
		public void Init(RectTransform maskArea, bool selected) {
			this.toggle.group = maskArea.GetComponent<ToggleGroup>();
			this.toggle.isOn = selected;
			// This listener is added after isOn is set, so setting the initial state does not call
			// it.
			this.toggle.onValueChanged.AddListener((isOn) => {
				ShowSelectImage(isOn);
			});
		}

		public void UpdateProfile(Param p, bool isSetsize = false) {
			if (p != null) {
				// emptyTexture is passed along with the path to WWWManaged.SetCdnTexture.
				WWWManaged.SetCdnTexture(this.profileImage, p.imagePath, emptyTexture);
				if (isSetsize) {
					this.profileImage.rectTransform.sizeDelta = p.size;
				}
				// Every overlay and material is set in both branches, so a reused view drops the
				// gray look when the next Param is not gray.
				if (p.isStencilGray) {
					this.profileImage.material = materialGrayStencil;
					this.profileImage.color = grayColor;
					if (this.backgroundImage != null) {
						this.backgroundImage.gameObject.SetActive(true);
					}
					if (this.lockImage != null) {
						this.lockImage.gameObject.SetActive(true);
					}
				} else {
					this.profileImage.material = null;
					this.profileImage.color = this.basicColor;
					if (this.backgroundImage != null) {
						this.backgroundImage.gameObject.SetActive(false);
					}
					if (this.lockImage != null) {
						this.lockImage.gameObject.SetActive(false);
					}
				}

				if (border != null && p.isSetBorder) {
					// Gray profiles use border sprite 0 and others use sprite 1; nothing changes
					// when border is unassigned or isSetBorder is false.
					border.sprite = borderSprites.GetSprite(p.isStencilGray ? 0 : 1);
				}
			} else {
				// A null Param only swaps the texture and leaves material, tint, overlays and
				// border as they were.
				this.profileImage.texture = emptyTexture;
			}
		}

		public void ShowSelectImage(bool isShow) {
			if (this.selectImage != null) {
				this.selectImage.gameObject.SetActive(isShow);
			}
		}
	}
}

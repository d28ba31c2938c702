namespace Quaretra {
	using UnityEngine;
	using UnityEngine.UI;
	using Ext.Unity3D.Cdn;

	/// <summary>
	/// A single nation flag with its selection mark.
	/// </summary>
	public class NationItemView : View {
		public class Param {
			public WWWFile.DownloadPath imagePath;
			public bool selected;
		}

		[SerializeField]
		private RawImage nationImage;
		[SerializeField]
		private Image selectImage;

		/// <summary>
		/// With withSelected the selection mark follows the param.
		/// </summary>
		public void UpdateNation(Param p, bool withSelected) {
			WWWManaged.SetCdnTexture(this.nationImage, p.imagePath);
			if (withSelected) {
				ShowSelectImage(p.selected);
			}
		}

		public void ShowSelectImage(bool isShow) {
			if (this.selectImage != null) {
				this.selectImage.gameObject.SetActive(isShow);
			}
		}
	}
}

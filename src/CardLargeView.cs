using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Large card: photo, artist name, sign and grade, with the prism and grade effects.
	/// </summary>
	public class CardLargeView : View
	{
		public class Param
		{
			public WWWFile.DownloadPath photoPath;
			public WWWFile.DownloadPath signPath;
			public WWWFile.DownloadPath gradePath;
			public WWWFile.DownloadPath namePath;
			public bool useGrade;
			public CardGrade grade;
			public bool isPrism;
			public bool isAnimation;
		}
		#region EDITOR
		[SerializeField] RawImage photo;
		[SerializeField] RawImage sign;
		[SerializeField] RawImage gradeImage;
		[SerializeField] RawImage nameImage;
		[SerializeField] GameObject prism;
		[SerializeField] GameObject effect;
		[SerializeField] Animation gradeAnimation;
		#endregion

		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(photo, param.photoPath);
			SetImage(sign, param.signPath);
			SetImage(nameImage, param.namePath);
			SetImage(gradeImage, param.useGrade ? param.gradePath : null);
			prism.SetActive(param.isPrism);
			effect.SetActive(param.isAnimation);
		}

		private static void SetImage(RawImage image, WWWFile.DownloadPath path)
		{
			// A missing path hides the image.
			image.gameObject.SetActive(path != null);
			if (path != null)
			{
				WWWManaged.SetCdnTexture(image, path);
			}
		}

		public void ShowEffect()
		{
			effect.SetActive(true);
		}

		public void HideEffect()
		{
			effect.SetActive(false);
		}

		/// <summary>
		/// Plays the grade's reveal (the clip named after the grade).
		/// </summary>
		public void ShowAnimation(CardGrade grade)
		{
			gradeImage.gameObject.SetActive(true);
			if (gradeAnimation != null)
			{
				gradeAnimation.Play(grade.ToString());
			}
		}
	}
}

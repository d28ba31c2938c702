/*
 * Refresh always loads the photo, and shows the sign, grade and level only when their data is
 * there. The prism and cover overlays follow their flags.
 */
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Small card: photo, sign, grade and level, optionally under a cover.
	/// </summary>
	public class CardSmallView : View
	{
		public class Param
		{
			public WWWFile.DownloadPath photoPath;
			public WWWFile.DownloadPath signPath;
			public WWWFile.DownloadPath gradePath;
			public bool useGrade;
			public bool isPrism;
			public int level;
			public bool isCover;
		}
		#region EDITOR
		[SerializeField] RawImage photo;
		[SerializeField] RawImage sign;
		[SerializeField] RawImage grade;
		[SerializeField] Text level;
		[SerializeField] GameObject prism;
		[SerializeField] GameObject cover;
		#endregion

		/// <summary>
		/// A level of 0 hides the level label.
		/// </summary>
		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(photo, param.photoPath);
			sign.gameObject.SetActive(param.signPath != null);
			if (param.signPath != null)
			{
				WWWManaged.SetCdnTexture(sign, param.signPath);
			}
			// The grade needs both useGrade and a path. When either is missing, the grade image is
			// hidden and no texture is requested.
			grade.gameObject.SetActive(param.useGrade && param.gradePath != null);
			if (param.useGrade && param.gradePath != null)
			{
				WWWManaged.SetCdnTexture(grade, param.gradePath);
			}
			level.gameObject.SetActive(0 < param.level);
			// The text is written even when the label is hidden, so it already holds the level if
			// the label is shown again.
			level.text = param.level.ToString();
			prism.SetActive(param.isPrism);
			cover.SetActive(param.isCover);
		}
	}
}

/*
 * Draws one chart bar from CDN textures and a collected count shown as "value/valueMax".
 */
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One artist's chart bar in the card book: photo, name and the collected count.
	/// </summary>
	public class CardBookChartCellView : View
	{
		public class Param
		{
			public int value;
			public int valueMax;
			public WWWFile.DownloadPath photoPath;
			public WWWFile.DownloadPath namePath;
			public bool isFocused;
		}
		#region EDITOR
		[SerializeField] RawImage photo;
		[SerializeField] RawImage nameImage;
		[SerializeField] Image gauge;
		[SerializeField] Text count;
		[SerializeField] GameObject focus;
		#endregion

		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(photo, param.photoPath);
			WWWManaged.SetCdnTexture(nameImage, param.namePath);
			// Clamps the ratio to 0..1, and a valueMax of 0 or less gives an empty gauge. For
			// example, 3 of 4 fills 0.75, while 5 of 4 fills 1 but still reads "5/4".
			gauge.fillAmount = 0 < param.valueMax ? Mathf.Clamp01((float)param.value / param.valueMax) : 0f;
			count.text = string.Format("{0}/{1}", param.value, param.valueMax);
			focus.SetActive(param.isFocused);
		}
	}
}

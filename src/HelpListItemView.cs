using Ext.Unity3D.Cdn;
using EnhancedUI.EnhancedScroller;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One help content row: an image and its description.
	/// </summary>
	public class HelpListItemView : EnhancedScrollerCellView
	{
		public class Param
		{
			public WWWFile.DownloadPath image;
			public string description;
		}

		[SerializeField] RawImage image;
		[SerializeField] Text description;

		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(image, param.image);
			description.text = param.description;
		}
	}
}

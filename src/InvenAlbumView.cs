/*
 * Shows an album's CDN cover texture and its name, then lays the cover and the name out next to
 * each other. Refresh writes the new content first and calls ResetPosition afterwards, so the
 * layout is measured from the name that was just assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;

namespace Quaretra
{
public class InvenAlbumView : View
{
	[SerializeField]
	private RectTransform albumBase;

	[SerializeField]
	private RawImage album;
	[SerializeField]
	private Text albumName;

	[SerializeField]
	private float padding;


	//=================================
	// 구현
	//=================================

	public void Refresh(WWWFile.DownloadPath albumPath, string albumName)
	{
		album.SetCdnTexture(albumPath);

		// The this. prefix is needed because the albumName parameter hides the Text field of the
		// same name.
		this.albumName.text = albumName;
		ResetPosition();
	}

	//--------------------------------------------
	private void ResetPosition()
	{
		if(albumBase != null && albumName != null)
		{
			// Making the fitter size the text now means the name's width is current before
			// CalculateCenterLeftRight reads it. Without this step, the size left over from the
			// previous name could be used.
			ContentSizeFitter fitter = albumName.GetComponent<ContentSizeFitter>();
			if(fitter)
			{
				fitter.SetLayoutHorizontal();
				fitter.SetLayoutVertical();
			}

			// AlbumBase
			albumBase.SetAnchors(new Vector2(0.0f, 0.5f));
			albumBase.pivot = new Vector2(0.5f, 0.5f);

			// AlbumName
			albumName.rectTransform.SetAnchors(new Vector2(1.0f, 0.5f));
			albumName.rectTransform.pivot = new Vector2(0.5f, 0.5f);

			//------------------------------------
			// 레이아웃
			var result = UIExtension.CalculateCenterLeftRight(albumBase, albumName.rectTransform, padding);
			albumBase.SetLocalPositionX(result.posA);
			albumName.rectTransform.SetLocalPositionX(result.posB);
		}
	}
}

} // namespace Quaretra

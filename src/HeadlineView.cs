/*
 * Shows a headline with a separator sprite picked by index, and lays out optional subtitles in a
 * row to its right. SetSubTitle fills the subtitle slots in order and hides any slot left without
 * text.
 */
namespace Quaretra {
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Ext;
using Ext.Unity3D;

public class HeadlineView : View {

	[Serializable]
	public class SubTitle {
		public RectTransform rectTransform = null;
		public Image icon = null;
		public Text label = null;
	}

	[SerializeField] Text label = null;
	[SerializeField] List<SubTitle> subTitle = null;
	[SerializeField] Image separator = null;
	[SerializeField] Ext.Unity3D.UI.SpritesComponent separatorSprites = null;

	public void SetHeadline(string headline, int index = 0)
	{
		label.text = headline;
		separator.sprite = separatorSprites.GetSprite(index);
	}

	public void SetSubTitle(params string[] args)
	{
		float lastPosX = 0f;

		lastPosX = label.rectTransform.anchoredPosition.x;
		// The first subtitle starts 10 units past the headline's right edge: label at x 20 with
		// width 100 gives 130.
		lastPosX += label.preferredWidth + 10f;

		for(int i = 0; i < subTitle.Count; i++)
		{
			var subT = subTitle[i];

			if(i < args.Length)
			{
				if(false == String.IsNullOrEmpty(args[i]))
				{
					subT.rectTransform.gameObject.SetActive(true);
					subT.rectTransform.SetAnchoredPositionX(lastPosX);

					subT.label.text = args[i];
					subT.label.rectTransform.SetAnchoredPositionX(15f);

					// Advance by slot width, text width and a 15 gap: from 130, width 30 and text
					// 50 puts the next at 225.
					lastPosX += (subT.rectTransform.sizeDelta.x + subT.label.preferredWidth + 15f);
				}
				else
				{
					// Null or empty text hides its slot; args beyond the slot count are ignored.
					subT.rectTransform.gameObject.SetActive(false);
				}
			}
			else
			{
				subT.rectTransform.gameObject.SetActive(false);
			}
		}
	}
}
}

using System.Collections.Generic;

using EnhancedUI.EnhancedScroller;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One theme row of the card theme guide: the theme's name and its cards.
	/// </summary>
	public class CardThemeGuideCellView : EnhancedScrollerCellView
	{
		public class Param
		{
			public string themeName;
			public List<CardSmallView.Param> cardParams;
		}

		[SerializeField] Text themeName;
		[SerializeField] CardSmallView[] cards;

		public void SetData(Param param)
		{
			themeName.text = param.themeName;
			for (int i = 0; i < cards.Length; ++i)
			{
				bool has = param.cardParams != null && i < param.cardParams.Count && param.cardParams[i] != null;
				cards[i].gameObject.SetActive(has);
				if (has)
				{
					cards[i].Refresh(param.cardParams[i]);
				}
			}
		}
	}
}

using System;
using System.Collections.Generic;

using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// The artist rows of the result. SetData fills the static part of each row; Refresh asks the
	/// listener for each row's score again.
	/// </summary>
	public class ResultArtistScoreView : View
	{
		[SerializeField] ResultArtistScoreItemView[] items;

		private Func<ResultArtistScoreItemView, int, ResultArtistScoreItemView.Param> listener;
		private int count;

		public void SetData(List<ResultArtistScoreItemView.StaticParam> staticParams, Func<ResultArtistScoreItemView, int, ResultArtistScoreItemView.Param> listener)
		{
			this.listener = listener;
			count = Math.Min(staticParams.Count, items.Length);
			for (int i = 0; i < items.Length; ++i)
			{
				items[i].gameObject.SetActive(i < count);
				if (i < count)
				{
					items[i].SetData(staticParams[i]);
				}
			}
			Refresh();
		}

		public void Refresh()
		{
			for (int i = 0; listener != null && i < count; ++i)
			{
				items[i].Refresh(listener(items[i], i));
			}
		}
	}
}

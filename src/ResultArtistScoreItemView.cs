using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One artist row of the result: the card and name (StaticParam, set once) and the score
	/// (Param, redrawn while it counts up).
	/// </summary>
	public class ResultArtistScoreItemView : View
	{
		public class StaticParam
		{
			public CardSmallView.Param cardParams;
			public string artistName;
			public bool isBest;
		}

		public class Param
		{
			public int score;
		}
		#region EDITOR
		[SerializeField] CardSmallView card;
		[SerializeField] Text artistName;
		[SerializeField] GameObject best;
		[SerializeField] Text score;
		#endregion

		private Param paramBuffer;

		/// <summary>
		/// One buffer is reused for every refresh.
		/// </summary>
		public Param GetParam()
		{
			if (paramBuffer == null)
			{
				paramBuffer = new Param();
			}
			return paramBuffer;
		}

		public void SetData(StaticParam param)
		{
			card.Refresh(param.cardParams);
			artistName.text = param.artistName;
			best.SetActive(param.isBest);
		}

		public void Refresh(Param param)
		{
			score.text = param.score.ToString("N0");
		}
	}
}

using Ext.String;
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// The best artist of the play: the artist's card, the best-artist image and the score.
	/// </summary>
	public class BestArtistPopup : Popup
	{
		public class Param : Popup.Param
		{
			public CardLargeView.Param cardParam;
			public WWWFile.DownloadPath bestArtistPath;
			public int score;
		}
		#region EDITOR
		[SerializeField] CardLargeView card;
		[SerializeField] RawImage bestArtist;
		[SerializeField] Text score;
		#endregion

		protected override void OnBuild()
		{
			base.OnBuild();

			var p = (Param)paramBuffer;
			card.Refresh(p.cardParam);
			WWWManaged.SetCdnTexture(bestArtist, p.bestArtistPath);
			score.text = p.score.ToCommaSeparatedStringI(3);
		}
	}
}

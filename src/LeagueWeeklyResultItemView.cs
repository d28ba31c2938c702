/*
 * A ranking row for the weekly result list. On refresh it shows an effect sprite for every row but
 * the player's own and shifts the ranking image sideways depending on whether the rank is first.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class LeagueWeeklyResultItemView : RankingView {
		/// <summary>
		/// x positions for the ranking image: the first value for rank 1, the second for every
		/// other rank.
		/// </summary>
		private const int topRankingPosX = -225;
		private const int basicRankingPosX = -237;
		
		[SerializeField]
		private Image effect;
		
		[SerializeField]
		private SpritesComponent effectSprites;

		public class Param : RankingView.Param {
			public short effectIndex;
			
			public override void Dispose() {
				base.Dispose();
				effectIndex = 0;
			}
		}

		protected override void OnRefresh() {
			var p = (Param)paramBuffer;

			if(effect != null) {
				// The effect image is optional; when present it is hidden on the player's own row
				// and otherwise set by effectIndex.
				if(p.isMe) {
					effect.gameObject.SetActive(false);
				}
				else {
					effect.sprite = effectSprites.GetSprite(p.effectIndex);
					effect.gameObject.SetActive(true);
				}
			}

			// The ranking image is moved only when the Param says it is set, so rank 1 gives x
			// -225 and rank 2 gives -237.
			if(p.isSetRankingImage) {
				if(p.ranking == 1) {
					RankingImage.rectTransform.SetLocalPositionX(topRankingPosX);
				}
				else {
					RankingImage.rectTransform.SetLocalPositionX(basicRankingPosX);
				}
			}
		}
	}
}

/*
 * A ranking row for the weekly reversal list that places its ranking image at one x position for
 * rank 1 and another for every other rank.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;

namespace Quaretra
{
	public class LeagueWeeklyReversalItemView : RankingView {
		private const int topRankingPosX = -265;
		private const int basicRankingPosX = -280;
		
		public class Param : RankingView.Param {
			public override void Dispose() {
				base.Dispose();
			}
		}
		
		protected override void OnRefresh() {
			var p = (Param)paramBuffer;

			// Rank 1 puts the image at x -265; any other rank, such as 7, puts it at -280.
			if(p.ranking == 1) {
				RankingImage.rectTransform.SetLocalPositionX(topRankingPosX);
			}
			else {
				RankingImage.rectTransform.SetLocalPositionX(basicRankingPosX);
			}
		}
	}
}

/*
 * Shows the weekly league header: league icon, coloured name and a countdown. It also exposes the
 * ranking list and the top-ranking cell so other code can fill them. Refresh sets the league
 * parts; UpdateRemainingTime and SetEndTime set only the countdown text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class LeagueWeeklyLeagueInfoView : View {
		[SerializeField]
		private LeagueWeeklyRankingListView rankingListView;
		
		[SerializeField]
		private LeagueWeeklyRankingCellView topRanking;
		
		[SerializeField]
		private Image leagueIcon;
		
		[SerializeField]
		private SpritesComponent leagueSprites;
		
		[SerializeField]
		private Text leagueText;

		[SerializeField]
		private Text remainingTime;

		public LeagueWeeklyRankingListView RankingListView {
			get {
				return rankingListView;
			}
		}

		public LeagueWeeklyRankingCellView TopRanking {
			get {
				return topRanking;
			}
		}

		public void Refresh(Param p) {
			leagueIcon.sprite = leagueSprites.GetSprite(p.leagueIconIndex);
			leagueText.text = p.leagueText;
			leagueText.color = p.leagueColor;
		}

		public void UpdateRemainingTime(TimeSpan time) {
			// Each part is zero-padded to two digits: 1 day, 2 hours, 3 minutes and 4 seconds give
			// "01:02:03:04"; 120 days give "120:…", since D2 only sets a minimum width.
			remainingTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", time.Days, time.Hours, time.Minutes, time.Seconds);
		}
		public void SetEndTime() {
			// Shows the same four-part zero text once the period has ended.
			remainingTime.text = "00:00:00:00";
		}

		public class Param : IDisposable {
			public short leagueIconIndex;
			public string leagueText;
			public Color32 leagueColor;
			public long remainingTime;
			
			public void Dispose() {
				leagueIconIndex = 0;
				remainingTime = 0;
			}
		}
	}
}

/*
 * Shows the player's weekly summary: a title, a total score line and a fixed row of score cells.
 * Refresh copies the strings and hands each cell its matching Param by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class LeagueWeeklyMyInfoView : View {
		[SerializeField]
		private Text totalScore;
		
		[SerializeField]
		private Text totalScoreTitle;
		
		[SerializeField]
		private Text viewTitle;
		
		[SerializeField]
		private LeagueWeeklyScoreCellView[] scoreItems;

		public void Refresh(Param p) {
			viewTitle.text = p.viewTitle;
			totalScoreTitle.text = p.totalScoreTitle;
			totalScore.text = p.totalScore;

			// The loop follows the serialized cells, so scoreParams needs at least
			// scoreItems.Length entries; extra entries are ignored.
			for(int i = 0; i < scoreItems.Length; ++i) {
				scoreItems[i].Refresh(p.scoreParams[i]);
			}
		}

		public class Param : IDisposable {
			public string viewTitle;
			public string totalScoreTitle;
			public string totalScore;
			public List<LeagueWeeklyScoreCellView.Param> scoreParams;

			/// <summary>
			/// Drops the strings and list reference so the Param can be reused.
			/// </summary>
			public void Dispose(){
				viewTitle = null;
				totalScoreTitle = null;
				totalScore = null;
				scoreParams = null;
			}
		}
	}
}

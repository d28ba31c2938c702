/*
 * Shows one weekly score slot, either a cleared song with album art, title and score, or an empty
 * slot with a no-entry message. Refresh picks the state from isClear and toggles the two
 * GameObjects to match.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class LeagueWeeklyScoreCellView : View {
		[SerializeField]
		private GameObject empty;
		
		[SerializeField]
		private GameObject noEmpty;
		
		[SerializeField]
		private RawImage album;
		
		[SerializeField]
		private FlowTitle musicTitle;
		
		[SerializeField]
		private Text score;
		
		[SerializeField]
		private Text noEntry;

		public void Refresh(Param p) {
			// When cleared, the album texture loads through SetCdnTexture from albumPath, and
			// noEntryText is not used.
			if(p.isClear) {
				album.SetCdnTexture(p.albumPath, null, null, false, true, null);
				musicTitle.SetText(p.musicTitle);
				score.text = p.score;
				empty.SetActive(false);
				noEmpty.SetActive(true);
			}
			else {
				noEntry.text = p.noEntryText;
				empty.SetActive(true);
				noEmpty.SetActive(false);
			}
		}

		public class Param : IDisposable {
			public bool isClear;
			public WWWFile.DownloadPath albumPath;
			public string musicTitle;
			public string score;
			public string noEntryText;

			/// <summary>
			/// Clears every field so the Param can be filled again.
			/// </summary>
			public void Dispose() {
				isClear = false;
				albumPath = null;
				musicTitle = null;
				score = null;
				noEntryText = null;
			}
		}
	}
}

/*
 * Shows a league icon and a coloured league name from a Param.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class LeagueView : View {
		[SerializeField]
		private Image leagueIcon;
		
		[SerializeField]
		private SpritesComponent leagueSprites;

		[SerializeField]
		private Text leagueText;

		public void Refresh(Param p) {
			// The sprite is chosen by index from the SpritesComponent.
			leagueIcon.sprite = leagueSprites.GetSprite(p.leagueIconIndex);
			leagueText.text = p.leagueText;
			leagueText.color = p.leagueColor;
		}
		
		public class Param : IDisposable {
			public short leagueIconIndex;
			public string leagueText;
			public Color32 leagueColor;

			/// <summary>
			/// Clears the fields so the Param can be filled again.
			/// </summary>
			public void Dispose() {
				leagueIconIndex = 0;
				leagueText = null;
				leagueColor = default(Color32);
			}
		}
	}
}

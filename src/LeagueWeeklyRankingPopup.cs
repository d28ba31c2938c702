/*
 * Shows a league's weekly ranking. OnBuild sets the league icon by sprite index and the league
 * name and its colour, then refreshes the item views one-to-one with itemParams.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.Unity3D.UI;

namespace Quaretra
{
    public class LeagueWeeklyRankingPopup : Popup
    {
        public class Param : Popup.Param
        {
            public short leagueIconIndex;
            public string leagueText;
            public Color32 leagueColor;

            public List<LeagueWeeklyResultItemView.Param> itemParams;

            /// <summary>
            /// Resets the league fields but leaves itemParams untouched.
            /// </summary>
            public void Dispose()
            {
                leagueIconIndex = 0;
                leagueText = null;
                leagueColor = default(Color32);
            }
        }
        
        [SerializeField]
        UnityEngine.UI.Image leagueIcon;
        [SerializeField]
        SpritesComponent leagueSprites;
        [SerializeField]
        Text leagueText;

        [SerializeField]
        List<LeagueWeeklyResultItemView> items;

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            leagueIcon.sprite = leagueSprites.GetSprite(p.leagueIconIndex);
            leagueText.text = p.leagueText;
            leagueText.color = p.leagueColor;

            // The loop runs over itemParams.Count, so the items list must hold at least that many
            // views; any extra views keep their old content.
            for (int i = 0; i < p.itemParams.Count; ++i)
            {
                items[i].Refresh(p.itemParams[i]);
            }
        }
        
    }
}

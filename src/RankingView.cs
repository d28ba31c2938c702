/*
 * Fills one ranking row from a Param: rank, texts, profile and nation images, the small card, the
 * own-row mark and one state object chosen by RankState. Subclasses extend the row through
 * OnRefresh, which runs after the base fields are set and can read paramBuffer.
 */
using System;

using Ext.Unity3D.Cdn;
using EnhancedUI.EnhancedScroller;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Base of the league ranking rows: rank, nickname, score, profile, nation, favourite card and
	/// the rank change state. Refresh keeps the param in paramBuffer and then calls OnRefresh.
	/// </summary>
	public class RankingView : EnhancedScrollerCellView
	{
		public class Param : IDisposable
		{
			public short ranking;
			public string nickname;
			public bool isMe;
			public string score;
			public bool isZero;
			public WWWFile.DownloadPath profilePath;
			public WWWFile.DownloadPath nationPath;
			public CardSmallView.Param cardParam;
			public bool isSetRankingImage;
			public LeagueWeeklyControl.RankState state;

			/// <summary>
			/// Resets every field so the object can be filled again; state goes back to Freeze.
			/// </summary>
			public virtual void Dispose()
			{
				ranking = 0;
				nickname = null;
				isMe = false;
				score = null;
				isZero = false;
				profilePath = null;
				nationPath = null;
				cardParam = null;
				isSetRankingImage = false;
				state = LeagueWeeklyControl.RankState.Freeze;
			}
		}
		#region EDITOR
		[SerializeField] Text ranking;
		[SerializeField] Image rankingImage;
		[SerializeField] Text nickname;
		[SerializeField] Text score;
		[SerializeField] RawImage profile;
		[SerializeField] RawImage nation;
		[SerializeField] CardSmallView card;
		[SerializeField] GameObject me;
		[SerializeField] GameObject[] states;
		[SerializeField] Button button;
		#endregion

		protected Param paramBuffer;
		protected bool isInstantiate;

		public Image RankingImage { get { return rankingImage; } }
		public Button Button { get { return button; } }

		/// <summary>
		/// The buffer of the last refresh, cleared, or null before the first.
		/// </summary>
		public Param GetParam()
		{
			// Clears the same object the row was drawn from, so the caller refills it and passes
			// it back to Refresh.
			if (paramBuffer != null)
			{
				paramBuffer.Dispose();
			}
			return paramBuffer;
		}

		public void Refresh(Param param)
		{
			paramBuffer = param;
			ranking.text = param.ranking.ToString();
			nickname.text = param.nickname;
			score.text = param.score;
			SetImage(profile, param.profilePath);
			SetImage(nation, param.nationPath);
			if (card != null)
			{
				card.gameObject.SetActive(param.cardParam != null);
				if (param.cardParam != null)
				{
					card.Refresh(param.cardParam);
				}
			}
			if (me != null)
			{
				me.SetActive(param.isMe);
			}
			// Only the object whose array position equals the RankState's numeric value is active;
			// a value past the array's end hides them all.
			for (int i = 0; states != null && i < states.Length; ++i)
			{
				states[i].SetActive(i == (int)param.state);
			}
			OnRefresh();
		}

		private static void SetImage(RawImage image, WWWFile.DownloadPath path)
		{
			if (image == null)
			{
				return;
			}
			// A null path hides the image instead of loading a texture.
			image.gameObject.SetActive(path != null);
			if (path != null)
			{
				WWWManaged.SetCdnTexture(image, path);
			}
		}

		protected virtual void OnRefresh()
		{}
	}
}

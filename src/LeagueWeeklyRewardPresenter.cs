/*
 * Claims the weekly league reward and walks through a fixed chain of popups. First comes the
 * ranking list, then a promotion or demotion result when the class changed, then the reward
 * receipt through ProvidePresenter. Each popup step loads its textures with the "Ranking" group
 * before opening. RequestLeagueGetRank ends most paths: it clears the cached league, requests the
 * rank and closes the presenter only on response 1000. When IsReward is false for the current
 * time, the presenter closes at once with true.
 */
using System;
using System.Collections.Generic;
using Ext.Collection.AntiGC;
using Ext.Unity3D.Cdn;
using Ext.String;
using Ext.Unity3D.UI;

using Quaretra.Network.Model.Entity;

namespace Quaretra
{
	public class LeagueWeeklyRewardPresenter : IPresenter
	{
		public LeagueWeeklyRewardPresenter()
		{
		}


		protected override void OnOpen()
		{
			DateTime currentTime = TimeControl.CurrentTime;
			if (LeagueWeeklyControl.IsReward(currentTime) == true)
			{
				LoadingIndicator.Active();
				LeagueWeeklyControl.GetReward(
					delegate (int responseCode, LeagueWeeklyControl.Reward reward)
					{
						LoadingIndicator.Complete();

						// 1000 starts the popup chain. -11001 and -11003 show a notice and then
						// refresh the rank, while -11002 refreshes directly. Any other code takes
						// no further step here.
						switch (responseCode)
						{
							case 1000:
								OpenRankingPopup(reward);
								break;
							case -11001:
								OpenNotReardTimingPopup(delegate ()
								{
									RequestLeagueGetRank();
								});
								break;
							case -11002:
								RequestLeagueGetRank();
								break;
							case -11003:
								OpenAlreadyReceiveRewardPopup(delegate ()
								{
									RequestLeagueGetRank();
								});
								break;
							default:
								break;
						}
					});
			}
			else
			{
				Close(true);
			}
		}

		void OpenRankingPopup(LeagueWeeklyControl.Reward reward)
		{
			// Null entries are skipped both when preloading and when building item params, so
			// itemParams can hold fewer entries than rankingCount.
			FastArray<LeagueWeeklyControl.RewardRanking> rankingList = reward.RankingList;
			int rankingCount = rankingList.Count;
			for (int i = 0; i < rankingCount; i++)
			{
				var rankingData = rankingList[i];
				if (rankingData != null)
				{
					// The entry and the user's favorite card are both preloaded with the "Ranking"
					// group, which the single PreloadTexture call below then waits on.
					rankingData.Preload("Ranking");
					rankingData.User.FavoriteCard.Preload("Ranking", false);
				}
			}

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture("Ranking", delegate ()
			{
				LoadingIndicator.Complete();

				LeagueWeeklyRankingPopup.Param p = new LeagueWeeklyRankingPopup.Param();
				p.title = LocaleControl.GetString(6060, LocaleType.Title);
				p.btnOkText = LocaleControl.GetString(6060, LocaleType.Button);
				// The league class cast to short serves as both the icon index and the key for the
				// class name and color lookups.
				short leagueIconIndex = (short)LeagueWeeklyControl.League.LeagueClass;
				p.leagueIconIndex = leagueIconIndex;
				p.leagueText = LeagueWeeklyInfoDataWrapper.GetData(leagueIconIndex).ClassName;
				p.leagueColor = LeagueWeeklyInfoDataWrapper.GetData (leagueIconIndex).ClassColor;

				p.itemParams = new List<LeagueWeeklyResultItemView.Param>();
				for (int i = 0; i < rankingCount; i++)
				{
					var ranking = rankingList[i];
					if (ranking != null)
					{
						LeagueWeeklyResultItemView.Param viewParam = GetRankingItemViewParam(ranking, false);
						p.itemParams.Add(viewParam);
					}
				}

				Popup.Open("Popup_League_Weekly_Ranking", p,
					delegate (Popup pop, Popup.Result btn) {
						// Any result from the ranking popup moves on to the result step.
						OpenResultPopup(reward);
					},
					null);
			});
		}

		void OpenResultPopup(LeagueWeeklyControl.Reward reward)
		{
			// ranking may be null; the result popup is then skipped, as GetRankingItemViewParam
			// dereferences it.
			LeagueWeeklyControl.RewardRanking ranking = reward.MyRanking;
			// MyRanking may be null. Then nothing is preloaded for it, and the result popup is
			// skipped after the preload.
			if (ranking != null)
			{
				ranking.Preload("Ranking");
				ranking.User.FavoriteCard.Preload("Ranking", false);
			}

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture("Ranking", delegate ()
			{
				LoadingIndicator.Complete();

				// A higher UpdateClass counts as Promote and a lower one as Degrade; for example,
				// class 2 updated to 3 is a promotion. Equal classes skip the result popup and
				// open the receipt directly.
				if (ranking != null && reward.LeagueClass != reward.UpdateClass)
				{
					LeagueWeeklyResultPopup.Param p = new LeagueWeeklyResultPopup.Param();
					p.title = LocaleControl.GetString(6061, LocaleType.Title);
					p.btnOkText = LocaleControl.GetString(6061, LocaleType.Button);
					p.itemParam = GetRankingItemViewParam(ranking, true);
					p.result = (reward.LeagueClass < reward.UpdateClass)
						? LeagueWeeklyResultPopup.LeagueResult.Promote
						: LeagueWeeklyResultPopup.LeagueResult.Degrade;
					p.currentLeagueParam = GetLeagueViewParam(reward.LeagueClass);
					p.updateLeagueParam = GetLeagueViewParam(reward.UpdateClass);

					Popup.Open("Popup_League_Weekly_Result", p,
						delegate (Popup pop, Popup.Result btn)
						{
							OpenRewardReceiptPopup(reward);
						},
						null);
				}
				else
				{
					OpenRewardReceiptPopup(reward);
				}
			});		
		}

		void OpenRewardReceiptPopup(LeagueWeeklyControl.Reward reward)
		{
			// The receipt step hands over to ProvidePresenter with the All view, and the rank
			// refresh runs from its callback.
			ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
			ProvidePresenter.Open(
				delegate () {
					RequestLeagueGetRank();
				},
				"all");
		}

		void RequestLeagueGetRank()
		{
			// The cached league is cleared before the request. A non-1000 response returns without
			// closing.
			LeagueWeeklyControl.ClearLeague();

			LoadingIndicator.Active();
			LeagueWeeklyControl.GetRank(
				delegate (int responseCode)
				{
					LoadingIndicator.Complete();
					if (responseCode != 1000)
					{
						return;
					}

					Close(true);
				});
		}


		LeagueView.Param GetLeagueViewParam(LeagueWeeklyClass league)
		{
			LeagueView.Param leagueParam = new LeagueView.Param();
			short leagueIconIndex = (short)league;
			leagueParam.leagueIconIndex = leagueIconIndex;
			leagueParam.leagueText = LeagueWeeklyInfoDataWrapper.GetData(leagueIconIndex).ClassName;
			leagueParam.leagueColor = LeagueWeeklyInfoDataWrapper.GetData (leagueIconIndex).ClassColor;

			return leagueParam;
		}

		LeagueWeeklyResultItemView.Param GetRankingItemViewParam(LeagueWeeklyControl.RewardRanking ranking, bool isSetRankingImage)
		{
			LeagueWeeklyResultItemView.Param p = new LeagueWeeklyResultItemView.Param();
			// Rank is shown one-based: a Rank of 0 displays as 1.
			p.ranking = (short)(ranking.Rank + 1);
			p.nickname = ranking.Name;
			p.isMe = ranking.IsMe;
			p.score = ranking.Score.ToCommaSeparatedStringI();
			p.isZero = (ranking.Score == 0) ? true : false;
			// A negative profile or nation code gives a null icon path instead of a data lookup.
			p.profilePath = (ranking.ProfileCode < 0) ? null : ProfileDataWrapper.GetData(ranking.ProfileCode).IconImagePath;
			p.nationPath = (ranking.NationCode < 0) ? null : NationDataWrapper.GetData((short)ranking.NationCode).IconImagePath;
			p.cardParam = ViewControl.GetCardSmallParam(ranking.User.FavoriteCard, false);
			p.isSetRankingImage = isSetRankingImage;
			p.state = LeagueWeeklyControl.GetRankingChangeState(ranking);
			// Up, Freeze and Down map to effect indices 0, 1 and 2. Any other state leaves
			// effectIndex at its default value.
			switch(p.state)
			{
				case LeagueWeeklyControl.RankState.Up:
					p.effectIndex = 0;
					break;
				case LeagueWeeklyControl.RankState.Freeze:
					p.effectIndex = 1;
					break;
				case LeagueWeeklyControl.RankState.Down:
					p.effectIndex = 2;
					break;
				default:
					break;
			}

			return p;
		}

		/// <summary>
		/// Differs from OpenAlreadyReceiveRewardPopup only in its locale code, 6065 versus 6066.
		/// Both use the built-in language and run the callback, when one is given, on any button
		/// result.
		/// </summary>
		void OpenNotReardTimingPopup(Action callback)
		{
			MessagePopup.Param p = new MessagePopup.Param();
			p.title = LocaleControl.GetString(6065, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			p.btnOkText = LocaleControl.GetString(6065, LocaleControl.LanguageBuiltInType, LocaleType.Button);
			p.message = LocaleControl.GetString(6065, LocaleControl.LanguageBuiltInType, LocaleType.Message ); 
			Popup.Open("Popup_Notice_1Btn", p,
				delegate(Popup popup, Popup.Result btn)
				{
					if (callback != null)
					{
						callback();
					}
				},
				null);
		}

		void OpenAlreadyReceiveRewardPopup(Action callback)
		{
			MessagePopup.Param p = new MessagePopup.Param();
			p.title = LocaleControl.GetString(6066, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			p.btnOkText = LocaleControl.GetString(6066, LocaleControl.LanguageBuiltInType, LocaleType.Button );
			p.message = LocaleControl.GetString(6066, LocaleControl.LanguageBuiltInType, LocaleType.Message );
			Popup.Open("Popup_Notice_1Btn", p,
				delegate(Popup popup, Popup.Result btn)
				{
					if (callback != null)
					{
						callback();
					}
				},
				null);
		}
	}
}

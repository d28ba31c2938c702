/*
 * Shows the weekly league screen: the player's league class, a countdown to the league end time,
 * the top entry, a scrolling ranking list, the player's own five records, and a name card popup
 * for a chosen entry. All league data is read from LeagueWeeklyControl.League; nothing is fetched
 * for the list here. OnOpen binds the view events, hides the scene and enters LoadingData. A state
 * task then moves to Wait, which preloads ranking images, fills every view and enters WaitDone to
 * show the scene. Touching an entry runs ShowNameCard, GetStatistics and a texture preload before
 * the name card popup opens.
 */
namespace Quaretra
{
	using UnityEngine;
	using Ext.String;

	public class LeagueWeeklyScene : Scene
	{
		/// <summary>
		/// Scene states in the order they are entered: LoadingData from OnOpen, Wait from the idle
		/// task, and WaitDone once the ranking textures are loaded.
		/// </summary>
		public enum STATE { LoadingData, Wait, WaitDone, }

		/// <summary>
		/// Set in OnOpen and used without null checks by every method here, so they all rely on
		/// OnOpen having run.
		/// </summary>
		private LeagueWeeklyView sceneView = null;
		protected string sceneTitleText = null;

		public LeagueWeeklyScene() : base()
		{
			// empty block
		}

		protected override void OnOpen()
		{
			Capabilities.Add("topView", null);

			// BGM
			Mina.Wrapper.BgmPlayer.PlaySingle(AssetPathControl.BGM_MAIN, true);

			// Set view and event.
			this.sceneView = (LeagueWeeklyView)SceneViewComponent;
			// Each view event goes to a private handler; evt and arg are ignored except in the
			// ranking list's User event below.
			this.sceneView.BindEvent<LeagueWeeklyView.EVENT>(LeagueWeeklyView.EVENT.Back, (evt, arg) =>
			{
				this.OnBack();
			});
			this.sceneView.BindEvent<LeagueWeeklyView.EVENT>(LeagueWeeklyView.EVENT.TheFirst, (evt, arg) =>
			{
				this.OnTheFirst();
			});
			this.sceneView.BindEvent<LeagueWeeklyView.EVENT>(LeagueWeeklyView.EVENT.Help, (evt, arg) =>
			{
				this.OnHelp();
			});
			this.sceneView.BindEvent<LeagueWeeklyView.EVENT>(LeagueWeeklyView.EVENT.RewardInfo, (evt, arg) =>
			{
				this.OnRewardInfo();
			});
			this.sceneView.BindEvent<LeagueWeeklyView.EVENT>(LeagueWeeklyView.EVENT.Ready, (evt, arg) =>
			{
				this.OnReady();
			});

			// League Weekly Reward
			this.sceneView.LeagueInfoView.RankingListView.BindEvent<LeagueWeeklyRankingListView.EVENT>(LeagueWeeklyRankingListView.EVENT.User, (evt, arg) =>
			{
				// The ranking list passes the touched cell's GameObject as arg, and OnNameCard
				// reads the rank from its name.
				this.OnNameCard((GameObject)arg);
			});
			this.sceneView.LeagueInfoView.RankingListView.BindEvent<LeagueWeeklyRankingListView.EVENT>(LeagueWeeklyRankingListView.EVENT.NPC, (evt, arg) =>
			{
				this.OnNpc();
			});

			// The scene stays hidden until SetStateWaitDone, so the partly filled views are not
			// visible while loading.
			LoadingIndicator.Complete();
			Fade.Close();
			SceneControl.HideScene();
			SetStateLoadingData();
		}

		/// <summary>
		/// Counts down each update: with EndTime 18:00 and CurrentTime 15:30 the view gets a span
		/// of 2:30:00. Once the current time reaches EndTime, the view switches to its ended
		/// display.
		/// </summary>
		protected override void OnUpdate()
		{
			System.DateTime currentTime = TimeControl.CurrentTime;
			if (currentTime < LeagueWeeklyControl.League.EndTime)
			{
				System.TimeSpan remainingTime = LeagueWeeklyControl.League.EndTime - currentTime;
				this.sceneView.LeagueInfoView.UpdateRemainingTime(remainingTime);
			}
			else
			{
				this.sceneView.LeagueInfoView.SetEndTime();
			}

		}

		protected override void OnBack()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);

			LoadingIndicator.Active();
			// The loading indicator stays active while SetupBackground runs, and the lobby opens
			// only from its callback.
			ViewControl.SetupBackground(() =>
			{
				LoadingIndicator.Active();
				SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby);
			});
		}

		private void RefreshLeagueWeeklyList()
		{
			// Example: MaxCount 50 gives 49 slots, which show RankingList entries 1 to 49 as ranks
			// 2 to 50.
			int showCount = LeagueWeeklyControl.MaxCount - 1;	// -1은 1위 목록 따로 보여주기 때문.
			this.sceneView.LeagueInfoView.RankingListView.SetSlot(showCount, (view, index) =>
			{
				// Slot index i maps to RankingList entry i + 1 because entry 0 is shown in the top
				// view. The cell's current Param is passed in, so it is updated in place.
				return GetRankingViewParam(index + 1, view.GetParam() as LeagueWeeklyRankingCellView.Param);
			});
		}

		/// <summary>
		/// Builds display data for RankingList[rankIndex]. When shared is given, its fields are
		/// overwritten and that object is returned; otherwise a new Param is made. The shown rank
		/// is one above the index, so index 0 shows as 1.
		/// </summary>
		private LeagueWeeklyRankingCellView.Param GetRankingViewParam(int rankIndex, LeagueWeeklyRankingCellView.Param shared = null)
		{
			LeagueWeeklyRankingCellView.Param param = shared != null ? shared : new LeagueWeeklyRankingCellView.Param();
			LeagueWeeklyControl.WeeklyRanking ranking = LeagueWeeklyControl.League.RankingList[rankIndex];

			param.ranking = (short)(rankIndex + 1);
			param.nickname = ranking.Name;
			// An ObjectId of -1 marks an entry with no user behind it.
			param.isUser = (ranking.User.ObjectId == -1L) ? false : true;
			param.isMe = ranking.IsMe;
			param.state = LeagueWeeklyControl.GetRankingChangeState(ranking);
			param.score = ranking.Score.ToCommaSeparatedStringI(3);
			param.isZero = (ranking.Score == 0) ? true : false;
			// A negative profile or nation code leaves the icon path null and skips the data
			// lookup.
			param.profilePath = (ranking.ProfileCode < 0L) ? null : ProfileDataWrapper.GetData(ranking.ProfileCode).IconImagePath;
			param.nationPath = (ranking.NationCode < 0L) ? null : NationDataWrapper.GetData((short)ranking.NationCode).IconImagePath;
			param.cardParam = ViewControl.GetCardSmallParam(ranking.User.FavoriteCard, false);

			return param;
		}

		private void OnTheFirst()
		{
			// Entry 0 is the first-place entry shown in the separate TopRanking view.
			ShowNameCard(0);
		}

		private void OnNameCard(GameObject go)
		{
			// short.Parse throws if the cell name is not a number. If cells are named by slot
			// index, rank + 1 hits the same entry RefreshLeagueWeeklyList shows there: a cell
			// named 0 opens entry 1.
			short rank = short.Parse(go.name);
			ShowNameCard((short)(rank + 1));
		}

		private void OnNpc()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
		}

		private void OnHelp()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			HelpPresenter.Param param = new HelpPresenter.Param()
			{
				selectCode = 12,	// 리그 위클리 도움말 TID_HELP_12
			};
			PresenterFactory.Open(PresenterFactory.Type.Help, param);
		}

		private void OnRewardInfo()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			PresenterFactory.Open(PresenterFactory.Type.LeagueRewardInfo);
		}

		private void OnReady()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();
			SelectMusicScene.prevSceneId = SceneControl.SceneId;
			SetStateOpenScene(SceneControl.SCENE_TYPE.SelectMusic);
		}

		/// <summary>
		/// Returns null when the list is missing or the entry has no Name, which ShowNameCard
		/// treats as an empty entry.
		/// </summary>
		private LeagueWeeklyControl.WeeklyRanking GetRankingData(short rank)
		{
			LeagueWeeklyControl.WeeklyRanking data = null;
			if (LeagueWeeklyControl.League.RankingList != null && LeagueWeeklyControl.League.RankingList[rank].Name != null)
			{
				data = LeagueWeeklyControl.League.RankingList[rank];
			}
			return data;
		}

		private void ShowNameCard(short rank)
		{
			LeagueWeeklyControl.WeeklyRanking data = GetRankingData(rank);
			if (data != null)
			{
				Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
				long userObjectId = data.User.ObjectId;
				GetStatistics(rank, data, userObjectId);
			}
			else
			{
				Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
			}
		}

		/// <summary>
		/// The indicator is completed after the statistics fetch, activated again for the NameCard
		/// preload and completed in the popup's second callback.
		/// </summary>
		private void GetStatistics(short rank, LeagueWeeklyControl.WeeklyRanking data, long userObjectId)
		{
			LoadingIndicator.Active();

			MusicRankingControl.GetStatistics(userObjectId, (code, list) =>
			{
				LoadingIndicator.Complete();

				// 명찰 내 앨범 프리로드
				for (int i = 0; i < list.Count; ++i)
				{
					// Null statistics are skipped; the rest queue their images in the NameCard
					// group that PreloadTexture loads next.
					NameCardStatistics statistics = list[i];
					if (statistics == null)
					{
						continue;
					}

					statistics.Preload("NameCard");
				}

				// Preload to load views
				LoadingIndicator.Active();
				PreloadControl.PreloadTexture("NameCard", () =>
				{
					// Open popup
					NameCardPopup.Param param = new NameCardPopup.Param();
					param.nameCardParam = GetNameCardParam(rank, data, list);
					// GetNameCardParam returns null only for null data, which ShowNameCard has
					// already ruled out.
					if (param.nameCardParam == null)
					{
						return;
					}

					Popup.OpenByScene("Popup_NameCard", param, (pop, btn) =>
					{

					}, (nameCardPopup) =>
					{
						LoadingIndicator.Complete();
					});
				});
			});
		}

		/// <summary>
		/// The league class value serves both as the icon index and as the key for the class name
		/// and colour.
		/// </summary>
		private LeagueWeeklyLeagueInfoView.Param GetLeagueInfoParam()
		{
			LeagueWeeklyLeagueInfoView.Param param = new LeagueWeeklyLeagueInfoView.Param();

			short leagueIconIndex = (short)LeagueWeeklyControl.League.LeagueClass;
			param.leagueIconIndex = leagueIconIndex;
			param.leagueText = LeagueWeeklyInfoDataWrapper.GetData(leagueIconIndex).ClassName;
			param.leagueColor = LeagueWeeklyInfoDataWrapper.GetData(leagueIconIndex).ClassColor;

			return param;
		}

		/// <summary>
		/// Reads RecordList indices 0 to 4, so MyRanking.RecordList must hold at least five
		/// entries.
		/// </summary>
		private LeagueWeeklyMyInfoView.Param GetLeagueMyInfoParam()
		{
			LeagueWeeklyMyInfoView.Param param = new LeagueWeeklyMyInfoView.Param();

			LeagueWeeklyControl.WeeklyRanking ranking = LeagueWeeklyControl.League.MyRanking;

			param.viewTitle = LocaleControl.GetString(32020000L);
			param.totalScoreTitle = LocaleControl.GetString(32020001L);
			param.totalScore = LeagueWeeklyControl.League.MyRanking.Score.ToCommaSeparatedStringI(3);

			System.Collections.Generic.List<LeagueWeeklyScoreCellView.Param> scoreParams = new System.Collections.Generic.List<LeagueWeeklyScoreCellView.Param>();
			for (int i = 0; i < 5; i++)
			{
				LeagueWeeklyScoreCellView.Param scoreParam = new LeagueWeeklyScoreCellView.Param();
				RecordInfo record = LeagueWeeklyControl.League.MyRanking.RecordList[i];

				// A MusicID of -1 marks an empty record slot, which gets an empty title and score
				// and no album path. The no-entry text is set on every cell either way.
				bool isClear = (record.MusicID == -1) ? false : true;
				scoreParam.isClear = isClear;
				if (isClear)
				{
					scoreParam.albumPath = MusicDataWrapper.GetData(record.MusicID).Album.ImageSmallPath;
					scoreParam.musicTitle = MusicDataWrapper.GetData(record.MusicID).MusicName;
					scoreParam.score = record.Score.ToCommaSeparatedStringI(3);
				}
				else
				{
					scoreParam.musicTitle = string.Empty;
					scoreParam.score = string.Empty;
				}
				scoreParam.noEntryText = LocaleControl.GetString(30100017L);  // TID_MR_100017 기록없음

				scoreParams.Add(scoreParam);
			}
			param.scoreParams = scoreParams;

			return param;
		}

		/// <summary>
		/// Profile and nation fields stay unset when their lookups return null. Each statistic type
		/// writes only its own fields, so a later entry of the same type overwrites an earlier one.
		/// </summary>
		private NameCardView.Param GetNameCardParam(short ranking, LeagueWeeklyControl.WeeklyRanking data, System.Collections.Generic.List<NameCardStatistics> statisticsList)
		{
			if (data == null)
			{
				return null;
			}

			NameCardView.Param param = new NameCardView.Param();

			ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(data.ProfileCode);
			if (profileData != null)
			{
				param.profileImage = profileData.IconImagePath;
				param.nameImage = profileData.artistData.NameCardNameImagePath;
				param.signatureImage = profileData.artistData.NameCardSignImagePath;
			}
			param.nickname = data.Name;
			// level
			param.userTitle = UserLevelDataWrapper.GetData((short)data.User.Level).Title;
			param.condition = data.User.ConditionMessage;
			param.levelIcon = UserLevelDataWrapper.GetData((short)data.User.Level).StarType;
			param.level = (short)data.User.Level;
			// nationality
			NationDataWrapper.Data nationData = NationDataWrapper.GetData((short)data.NationCode);
			if (nationData != null)
			{
				param.nationImage = nationData.IconImagePath;
				param.nation = nationData.Name;
			}
			// statistics
			for (int i = 0; i < statisticsList.Count; i++)
			{
				NameCardStatistics data2 = statisticsList[i];
				if (data2 == null)
				{
					continue;
				}

				// CardLevel
				if (statisticsList[i].Type == StatisticsType.HighestCardLevel)
				{
					// Without a card only the card param is cleared; the best card name and grade
					// keep their previous values.
					if (statisticsList[i].Card != null)
					{
						Card card = statisticsList[i].Card;
						param.card = ViewControl.GetCardLargeParam(card, true);
						param.bestCardName = card.Data.ArtistData.Name;
						param.bestCardGrade = string.Format(LocaleControl.GetString(30800015L), card.Grade.ToString());
					}
					else
					{
						param.card = null;
					}
				}
				// BestScore
				if (statisticsList[i].Type == StatisticsType.BestScore)
				{
					// A missing album path means there is no record, so title and score both get
					// the same locale placeholder.
					if (statisticsList[i].AlbumPath != null)
					{
						param.bestScoreScore = statisticsList[i].Count.ToCommaSeparatedStringI(3);
						param.bestScoreAlbumImage = statisticsList[i].AlbumPath;
						param.bestScoreTitle = statisticsList[i].MusicName;
					}
					else
					{
						param.bestScoreAlbumImage = null;
						param.bestScoreTitle = LocaleControl.GetString(20403123L);
						param.bestScoreScore = LocaleControl.GetString(20403123L);
					}
				}
				// MostPlay
				if (statisticsList[i].Type == StatisticsType.MostPlayedMusic)
				{
					if (statisticsList[i].AlbumPath != null)
					{
						param.mostPlayCount = string.Format(LocaleControl.GetString(30800014L), statisticsList[i].Count.ToCommaSeparatedStringI(3));
						param.mostPlayAlbumImage = statisticsList[i].AlbumPath;
						param.mostPlayTitle = statisticsList[i].MusicName;
					}
					else
					{
						param.mostPlayAlbumImage = null;
						param.mostPlayTitle = LocaleControl.GetString(20403123L);
						param.mostPlayCount = LocaleControl.GetString(20403123L);
					}
				}
			}

			return param;
		}

		/// <summary>
		/// The task counts its runs. On the first run idleFrame is 0 and only increments; on the
		/// second it is 1, so SetStateWait is called.
		/// </summary>
		private void SetStateLoadingData()
		{
			this.SetState<STATE>(STATE.LoadingData);

			int idleFrame = 0;
			sceneTitleText = LocaleControl.GetString(20102053L);
			this.sceneView.SetHeadline(this.sceneTitleText);
			SetSceneTitle();

			AddStateTask(delegate
			{
				if (1 <= idleFrame)
				{
					SetStateWait();
				}
				idleFrame += 1;
			});
		}

		private void SetStateWait()
		{
			this.SetState<STATE>(STATE.Wait);

			// 프리로드 리스트 초기화
			System.Collections.Generic.List<Ext.Unity3D.Cdn.WWWFile.DownloadPath> pathList = new System.Collections.Generic.List<Ext.Unity3D.Cdn.WWWFile.DownloadPath>();
			// Each non-null ranking entry queues its images in the Ranking preload group, and the
			// views are filled only after PreloadTexture finishes that group.
			for (int i = 0; i < LeagueWeeklyControl.League.RankingList.Count; i++)
			{
				LeagueWeeklyControl.WeeklyRanking weeklyRanking = LeagueWeeklyControl.League.RankingList[i];
				if (weeklyRanking == null)
				{
					continue;
				}
				//리그 위클리 선수 아이콘 프리로드
				weeklyRanking.Preload("Ranking");
			}

			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("Ranking", delegate
			{
				this.sceneView.LeagueInfoView.Refresh(GetLeagueInfoParam());
				// No shared param is passed, so the top entry gets a freshly allocated Param.
				this.sceneView.LeagueInfoView.TopRanking.Refresh(GetRankingViewParam(0));
				this.sceneView.MyInfoView.Refresh(GetLeagueMyInfoParam());
				RefreshLeagueWeeklyList();

				LoadingIndicator.Complete();
				SetStateWaitDone();
			});
		}

		/// <summary>
		/// Final state: the scene hidden in OnOpen is shown here.
		/// </summary>
		private void SetStateWaitDone()
		{
			this.SetState<STATE>(STATE.WaitDone);
			SceneControl.ShowScene();
		}

		private void SetSceneTitle()
		{
			LeagueWeeklyScene.STATE sceneState = (LeagueWeeklyScene.STATE)State;
			sceneView.SetSceneTitle(new string[0]);
		}
	}
}

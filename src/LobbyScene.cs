/*
 * Runs the lobby. Menu buttons are bound to scene changes or presenters. On open, the scene walks
 * a chain of states, each started from the previous one's callback: Tutorial, LeagueWeeklyRanking,
 * Message, News, LeagueWeeklyReward, Attendance, Notice, ConditionStore, Loading and Done. The
 * scene stays hidden during the chain and is shown in SetStateDone. Three broadcast channels
 * (news, new marks and advancement) are subscribed in OnOpen and removed in OnClose. SetStateDone
 * fires all three, and their handlers redraw the news pager, the menu badges and the advancement
 * button.
 */
using UnityEngine;

namespace Quaretra
{
	// Main scene of the application.
	public class LobbyScene : Scene
	{
		// State of the scene.
		public enum StateType { Loading, Done, Tutorial, LeagueWeeklyRanking, LeagueWeeklyReward, Message, Attendance, Notice, News, ConditionStore, }

		/// <summary>
		/// Set in OnOpen; the broadcast handlers return early while it is null.
		/// </summary>
		private LobbyView sceneView = null;

		public LobbyScene() : base()
		{
			// empty block
		}

		protected override void OnOpen()
		{
			Capabilities.Add("topView", null);



			// BGM
			Mina.Wrapper.BgmPlayer.PlaySingle(AssetPathControl.BGM_MAIN, true);

			// Set view and event.
			this.sceneView = (LobbyView)SceneViewComponent;
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.Advancement, (evt, arg) =>
			{
				this.OnAdvancement();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.MyRoom, (evt, arg) =>
			{
				this.OnMyRoom();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.Store, (evt, arg) =>
			{
				this.OnStore();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.Inventory, (evt, arg) =>
			{
				this.OnInventory();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.Schedule, (evt, arg) =>
			{
				this.OnSchedule();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.PostBox, (evt, arg) =>
			{
				this.OnPostBox();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.League, (evt, arg) =>
			{
				this.OnLeague();
			});
			this.sceneView.BindEvent<LobbyView.EventType>(LobbyView.EventType.Ready, (evt, arg) =>
			{
				this.OnReady();
			});

			// News
			this.sceneView.NewsView.BindEvent<LobbyNewsView.TouchEvent>(LobbyNewsView.TouchEvent.Item, (evt, arg) =>
			{
				this.OnNewsItem((GameObject)arg);
			});

			// These stay registered until OnClose removes the same delegates. The channel names
			// must match the Notify calls in SetStateDone.
			Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.update.news", OnUpdateNews);
			Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.update.mark", OnUpdateNewMark);
			Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.update.advancement", OnUpdateAdvancement);

			// Language
			string textMyRoom = LocaleControl.GetString(30000002L);
			string textStore = LocaleControl.GetString(30000004L);
			string textInventory = LocaleControl.GetString(30000003L);
			string textSchedule = LocaleControl.GetString(30000005L);
			string textPostbox = LocaleControl.GetString(30000006L);
			string textAdvancement = LocaleControl.GetString(20404053L);	// 성장하기

			this.sceneView.Initialize(textMyRoom, textStore, textInventory, textSchedule, textPostbox, textAdvancement);
			this.sceneView.NewsView.Initialize();
			this.sceneView.NewsView.PageJumpListener += (pageIndex) =>
			{
				Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_SLIDE_SCROLL);
			};

			// Hidden until SetStateDone, after the whole state chain has run.
			SceneControl.HideScene();
			LoadingIndicator.Complete();
			Fade.Close();

			SetStateTutorial();
		}

		protected override void OnClose()
		{
			Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.update.news", OnUpdateNews);
			Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.update.mark", OnUpdateNewMark);
			Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.update.advancement", OnUpdateAdvancement);

			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.Inventory);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.MyRoom);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.Store);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.Schedule);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.PostBox);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.League);
			sceneView.RemoveEvent<LobbyView.EventType>(LobbyView.EventType.Ready);
		}

		protected override void OnBack()
		{
			ViewControl.OpenExitPopup();
		}

		protected override void OnUpdate()
		{
			// Pressing F8 reopens the lobby once the background has been set up.
			if (Input.GetKeyDown(KeyCode.F8))
			{
				ViewControl.SetupBackground(() =>
				{
					LoadingIndicator.Active();
					SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby);
				});
			}
		}

		private void SetStateTutorial()
		{
			this.SetState<StateType>(StateType.Tutorial);

			// Start of the chain: the tutorial presenter's callback moves on regardless of its
			// result.
			PresenterFactory.Open(PresenterFactory.Type.Tutorial, null, (result) =>
			{
				SetLeagueWeekly();
			});
		}

		private void SetLeagueWeekly()
		{
			this.SetState<StateType>(StateType.LeagueWeeklyRanking);

			// Rank data is fetched only while the league is not yet opened. Either way the chain
			// continues to Message, and the response code is not inspected.
			if (LeagueWeeklyControl.IsOpened == false)
			{
				LoadingIndicator.Active();
				LeagueWeeklyControl.GetRank(responseCode =>
				{
					LoadingIndicator.Complete();
					SetStateMessage();
				});
			}
			else
			{
				SetStateMessage();
			}
		}

		private void SetStateMessage()
		{
			this.SetState<StateType>(StateType.Message);

			LoadingIndicator.Active();
			// The message list and then the news data are fetched in turn, each under the loading
			// indicator.
			MessageControl.GetMessageList(true, result =>
			{
				LoadingIndicator.Complete();
				SetStateNews();
			});
		}

		private void SetStateNews()
		{
			this.SetState<StateType>(StateType.News);

			LoadingIndicator.Active();
			NewsControl.GetNewsData(responseCode =>
			{
				LoadingIndicator.Complete();
				SetStateLeagueWeeklyReward();
			});
		}

		private void SetStateLeagueWeeklyReward()
		{
			this.SetState<StateType>(StateType.LeagueWeeklyReward);

			// The reward, attendance and notice presenters open one after another, each started
			// from the previous presenter's result callback.
			PresenterFactory.Open(PresenterFactory.Type.LeagueWeeklyReward, null, (result) =>
			{
				SetStateAttendance();
			});
		}

		private void SetStateAttendance()
		{
			this.SetState<StateType>(StateType.Attendance);

			AttendancePresenter.Param param = new AttendancePresenter.Param();
			param.forceOpened = false;
			PresenterFactory.Open(PresenterFactory.Type.Attendance, param, (result) =>
			{
				SetStateNotice();
			});
		}

		private void SetStateNotice()
		{
			this.SetState<StateType>(StateType.Notice);

			PresenterFactory.Open(PresenterFactory.Type.Notice, null, (result) =>
			{
				// Only an OK result continues to ConditionStore and the states after it.
				if (result.isOk)
				{
					SetStateConditionStore();
				}
			});
		}

		/// <summary>
		/// 컨디션 회복 아이템을 표시해야하면 표시하고 아니면 넘어간다.
		/// </summary>
		private void SetStateConditionStore()
		{
			this.SetState<StateType>(StateType.ConditionStore);
			StoreControl.ConditionIncrease(PrintSight.Lobby, ActionType.Entry);
			PresenterFactory.Open(PresenterFactory.Type.ConditionStore, null, (result) =>
			{
				SetStateLoading();
			});
		}

		private void SetStateLoading()
		{
			this.SetState<StateType>(StateType.Loading);

			// Each non-null news item's image URL is queued in the News group, which
			// PreloadTexture loads before Done.
			if (NewsControl.GetList != null)
			{
				for (int i = 0; i < NewsControl.GetList.Count; i++)
				{
					NewsControl.Data newsData = NewsControl.GetList[i];
					if (newsData == null)
					{
						continue;
					}

					// 이미지 프리로드 리스트 추가
					PreloadControl.AddDownloadPath("News", newsData.ImageUrlPath);
				}
			}

			// 이미지 프리로드하기
			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("News", () =>
			{
				LoadingIndicator.Complete();
				SetStateDone();
			});
		}

		private void SetStateDone()
		{
			this.SetState<StateType>(StateType.Done);

			// New marks are checked first, so the mark broadcast below reads current IsNewMark
			// values.
			MyRoomControl.CheckNewMark();
			StoreControl.CheckNewMark();
			InventoryControl.CheckNewMark();
			ScheduleControl.CheckNewMark();

			Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.news", null);
			// These are the five menu names that OnUpdateNewMark recognises.
			Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "MyRoom", "Store", "Inventory", "Schedule", "PostBox" });
			Ext.Event.BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.advancement", null);

			SceneControl.ShowScene();
		}

		private void OnAdvancement()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PresenterFactory.Open(PresenterFactory.Type.UserAdvancement);
		}

		private void OnMyRoom()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();
			SetStateOpenScene(SceneControl.SCENE_TYPE.MyRoom);
		}

		private void OnStore()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();
			StoreControl.SetStoreTabType(StoreScene.TYPE.Recommend);
			SetStateOpenScene(SceneControl.SCENE_TYPE.Store);
		}

		private void OnInventory()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();
			SetStateOpenScene(SceneControl.SCENE_TYPE.Inventory);
		}

		private void OnSchedule()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PresenterFactory.Open(PresenterFactory.Type.Schedule);
		}

		private void OnPostBox()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PresenterFactory.Open(PresenterFactory.Type.Message, null, result =>
			{
				MessageControl.IsNewMark = false;
			});
		}

		private void OnLeague()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			LoadingIndicator.Active();
			SetStateOpenScene(SceneControl.SCENE_TYPE.LeagueWeekly);
		}

		private void OnReady()
		{
			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			LoadingIndicator.Active();
			// The current scene id is stored in SelectMusicScene.prevSceneId before SelectMusic
			// opens, as in LeagueWeeklyScene.OnReady.
			SelectMusicScene.prevSceneId = SceneControl.SceneId;
			SetStateOpenScene(SceneControl.SCENE_TYPE.SelectMusic);
		}

		private void OnNewsItem(GameObject go)
		{
			if (go != null)
			{
				Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

				// The cell name is parsed as an index into NewsControl.LastGetNewsList. A null
				// item or a null Uri does nothing beyond the sound.
				int index = int.Parse(go.name);
				NewsControl.Data newsData = NewsControl.LastGetNewsList[index];
				if (newsData != null)
				{
					System.Uri uri = newsData.Uri;
					if (uri != null)
					{
						uri = newsData.Uri;
						UriExecuteControl.OpenUri(uri);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the news pager from NewsControl.GetList, skipping null items.
		/// </summary>
		private void OnUpdateNews(object[] args = null)
		{
			if (sceneView == null)
			{
				return;
			}

			System.Collections.Generic.List<Ext.Unity3D.Cdn.WWWFile.DownloadPath> pathList = new System.Collections.Generic.List<Ext.Unity3D.Cdn.WWWFile.DownloadPath>();
			for (int i = 0; i < NewsControl.GetList.Count; i++)
			{
				NewsControl.Data newsData = NewsControl.GetList[i];
				if (newsData == null)
				{
					continue;
				}

				pathList.Add(newsData.ImageUrlPath);
			}
			sceneView.NewsView.SetNews(pathList, ViewControl.NewsRefreshTime);
		}

		private void OnUpdateNewMark(object[] args = null)
		{
			if (sceneView == null)
			{
				return;
			}

			// Each known name sets that button's mark from its control's IsNewMark; unknown names
			// are ignored. Example: { "Store" } updates only the store mark.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i].ToString())
				{
					case "MyRoom":
						sceneView.SetMark(LobbyView.EventType.MyRoom, MyRoomControl.IsNewMark);
						break;
					case "Store":
						sceneView.SetMark(LobbyView.EventType.Store, StoreControl.IsNewMark);
						break;
					case "Inventory":
						sceneView.SetMark(LobbyView.EventType.Inventory, InventoryControl.IsNewMark);
						break;
					case "Schedule":
						sceneView.SetMark(LobbyView.EventType.Schedule, ScheduleControl.IsNewMark);
						break;
					case "PostBox":
						sceneView.SetMark(LobbyView.EventType.PostBox, MessageControl.IsNewMark);
						break;
				}
			}

			// After the loop the league mark is turned off, whatever names were passed.
			sceneView.SetMark(LobbyView.EventType.League, false);
		}

		private void OnUpdateAdvancement(object[] args = null)
		{
			if (sceneView == null)
			{
				return;
			}

			// 언어를 넘겨준다
			sceneView.SetAdvancement(UserControl.CanAdvancement, LocaleControl.LanguageBuiltInType);
		}
	}
}

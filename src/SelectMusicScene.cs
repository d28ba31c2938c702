/*
 * Drives the music selection screen as a state machine. Opening binds the view and list events and
 * enters LoadingData, which waits one extra task call before Wait preloads every album's large
 * image; WaitDone then reveals the album list in the SelectMusic state. Picking a music fetches
 * its ranking and moves to SelectMusicInfo, where card photos are preloaded before the info panel,
 * the preview and the subtitle appear. Start passes the headphone and card inventory checks, then
 * goes through InstallCheck and GoToIngame, which fades out and opens the in-game loading scene.
 * The fields selectAlbumCode and selectDiffcult hold the album and difficulty that every list,
 * star count and lock check reads. They are written back to GameControl only when leaving for a
 * game, so a later visit restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Ext.Unity3D;
using Ext.String;
using Ext.Event;

using Mina.Wrapper;

using Quaretra.Network;
using Quaretra.Network.Model;
using Quaretra.Network.Model.Entity;


namespace Quaretra
{
	public class SelectMusicScene : Scene
	{
		// ========================================
		// const
		// ========================================
		// local menu state
		public enum STATE {
			/// <summary>
			/// The values are stored as ints through SetState, and SetSceneTitle groups them: the
			/// first four show the plain title, and the last three show the subtitle.
			/// </summary>
			LoadingData = 0,
			Wait,
			WaitDone,
			SelectMusic,
			SelectMusicInfo,
			InstallCheck,
			GoToIngame,
		}


		// ========================================
		// variable
		// ========================================
		protected SelectMusicView sceneView;
		protected MusicPreviewAssist preview;

		/// <summary>
		/// Static, so it is set by whichever scene opens this one and survives between visits;
		/// OnBack reads it to return to LeagueWeekly instead of Lobby.
		/// </summary>
		public static SceneControl.SCENE_TYPE prevSceneId;		// 이전 씬 타입
													// 네트워크 렁킹화면과의 연계를 위한 변수
		protected string sceneTitleText;
		protected string sceneSubTitleText1;
		/// <summary>
		/// The code of the album shown in the scroll view. It is replaced by UpdateMusicList
		/// whenever the scroll index changes, and SelectMusicControl's music list is always rebuilt
		/// from it.
		/// </summary>
		private short selectAlbumCode;
		private Difficult selectDiffcult;
		/// <summary>
		/// Starts at -1. OpenUnlockTicket and OnUnlock set it to the code they passed to the unlock
		/// presenter.
		/// </summary>
		private short unlockMusicCode = -1;


		// ========================================


		// ========================================
		// life cycle
		// ========================================
		protected override void OnOpen ()
		{
			Capabilities.Add("topView", null);

			BgmPlayer.PlaySingle(AssetPathControl.BGM_SELECT_MUSIC);

			preview = new MusicPreviewAssist();

			// Registered under the same key that OnClose removes, so the ticket text refreshes
			// only while this scene is open.
			BroadcastTunnel<string, object[]>.Add("com.quaretra.unlockticket.update", OnUpdateUnlockTicket);

			sceneView = (SelectMusicView)SceneViewComponent;
			sceneView.BindEvent(SelectMusicView.EVENT.Left, (evt, arg) => OnLeft());
			sceneView.BindEvent(SelectMusicView.EVENT.Right, (evt, arg) => OnRight());
			sceneView.BindEvent(SelectMusicView.EVENT.Back, (evt, arg) => OnBack());
			sceneView.BindEvent(SelectMusicView.EVENT.Difficult, (evt, arg) => OnDifficult((GameObject)arg));
			sceneView.BindEvent(SelectMusicView.EVENT.Start, (evt, arg) => OnStart());
			sceneView.BindEvent(SelectMusicView.EVENT.Unlock, (evt, arg) => OnUnlock());
			sceneView.BindEvent(SelectMusicView.EVENT.Ranking, (evt, arg) => OnMusicRanking());
			sceneView.BindEvent(SelectMusicView.EVENT.Inventory, (evt, arg) => OnInventory());

			// 음악 선택 리스트뷰
			sceneView.SelectMusicMain.MusicListView.BindEvent(SelectMusicListView.EVENT.Item, (evt, arg) => SelectMusic());
			// The cell view passed as the argument supplies the dataIndex of the music whose
			// unlock button was tapped.
			sceneView.SelectMusicMain.MusicListView.BindEvent(SelectMusicListView.EVENT.Unlock, (evt, arg) => OpenUnlockTicket((SelectMusicListCellView)arg));

			// 스크롤뷰에 이벤트 리스너 추가
			sceneView.SelectMusicMain.ScrollView.onEventListener = RefreshMusicView;

			LoadingIndicator.Complete();
			Fade.Close();

			SelectMusicControl.Open();
			SceneControl.HideScene();

			sceneView.SelectMusicMain.Active();
			sceneView.SelectMusicInfo.Inactive();
			// The main panel stays hidden until SetStateWaitDone shows it, after the album images
			// are preloaded.
			sceneView.SelectMusicMain.transform.HideTransform();

			SetStateLoadingData();
		}


		protected override void OnClose ()
		{
			// Detaches the handlers bound in OnOpen so that a closed scene no longer reacts to
			// view input or ticket broadcasts.
			sceneView.RemoveEvent(SelectMusicView.EVENT.Difficult);

			BroadcastTunnel<string, object[]>.Remove("com.quaretra.unlockticket.update", OnUpdateUnlockTicket);

			sceneView.RemoveEvent(SelectMusicView.EVENT.Left);
			sceneView.RemoveEvent(SelectMusicView.EVENT.Right);

			SceneControl.IsUpdateGC = true;
		}
			

		protected override void OnBack ()
		{
			// Ignores back input while touch is locked, for example during the unlock cell
			// animation or the ticket-consume animation.
			if(sceneView.IsTouchLockActive) {
				return;
			}

			SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
			// Only the list state leaves the scene. The info and install states step back to the
			// list, and any other state just plays the cancel sound.
			if (State == (int)SelectMusicScene.STATE.SelectMusic) {
				
				LoadingIndicator.Active();

				if(prevSceneId == SceneControl.SCENE_TYPE.LeagueWeekly) {
					SetStateOpenScene(SceneControl.SCENE_TYPE.LeagueWeekly, true);
				}
				else {
					ViewControl.SetupBackground(() => {
						SetStateOpenScene(SceneControl.SCENE_TYPE.Lobby, true);
					});
				}
			} 
			else if (State == (int)SelectMusicScene.STATE.SelectMusicInfo || State == (int)SelectMusicScene.STATE.InstallCheck) {

				// The preview replaced the select BGM in SelectMusic, so the BGM is restarted here
				// before the list comes back.
				preview.StopPreview();
				BgmPlayer.PlaySingle(AssetPathControl.BGM_SELECT_MUSIC);

				BackSelectMusic();
			}
		}


		protected override void OnUpdate ()
		{
			// Sleep Timeout
			SleepTimeoutWrapper.UpdateSystemSetting();

			// for stop preview
			preview.UpdateStopPreviewVolume();
		}


		// ========================================


		// ========================================
		// state machine
		// ========================================
		void SetStateLoadingData ()
		{
			// The idleFrame counter is captured by the task below and starts at 0.
			SetState ((int)SelectMusicScene.STATE.LoadingData);

			int idleFrame = 0;

			// LCD가 꺼지지 않도록
			SleepTimeoutWrapper.SetSystemSetting();

			// parameter loading
			sceneView.SelectMusicMain.ScrollView.UpdateData(AlbumDataWrapper.DisplayList);
			AlbumDataWrapper.UpdateDisplayList();


			// A forced album code of zero or more wins and is reset to -1, so it applies to one
			// visit only. Otherwise the last played album is used, and -1 falls back to the first
			// displayed album, which needs DisplayList to hold at least one entry.
			if (GameControl.ForceSelectedAlbumCode >= 0) {
				selectAlbumCode = GameControl.ForceSelectedAlbumCode;
				GameControl.ForceSelectedAlbumCode = -1;
			}
			else {
				selectAlbumCode = (short)GameControl.SelectedAlbumCode;
				if (selectAlbumCode == -1) {
					selectAlbumCode = AlbumDataWrapper.DisplayList[0].Code;
				}
			}

			// Same one-shot rule as the album: a forced difficulty of zero or more is consumed and
			// reset to -1.
			if (GameControl.ForceSelectDifficult >= 0) {
				selectDiffcult = (Difficult)GameControl.ForceSelectDifficult;
				GameControl.ForceSelectDifficult = -1;
			}
			else {
				selectDiffcult = GameControl.SelectedDifficult;
			}

			SelectMusicControl.UpdateDisplayList(selectAlbumCode);
			// Starts the scroll view on the chosen album. For example, an album at Index 4 opens
			// with the fifth album centred.
			sceneView.SelectMusicMain.ScrollView.currentPosition = AlbumDataWrapper.GetData(selectAlbumCode).Index;

			// 화면에 표시할 string
			sceneTitleText = LocaleControl.GetString(30100001);

			sceneSubTitleText1 = LocaleControl.GetString(30100014);

			// 첫 화면시 네비게이션 바의 텍스트가 변경되도록 하기 위해
			sceneView.SetHeadline(sceneTitleText);
			SetSceneTitle();

			// On the first call idleFrame is 0, so nothing happens. On the second call it is 1 and
			// the state moves to Wait, which gives the scene one pass before preloading starts.
			AddStateTask(() => {
				if (0 < idleFrame) {
					SetStateWait();
				}

				++idleFrame;
			});
		}


		void SetStateWait ()
		{
			SetState ((int)SelectMusicScene.STATE.Wait);

			// Every non-null album's large image is queued under the "SelectMusic" key, and
			// PreloadTexture below loads that whole batch.
			if (0 < AlbumDataWrapper.DisplayList.Count) {
				for (short i = 0; i < AlbumDataWrapper.DisplayList.Count; ++i) {
					AlbumDataWrapper.Data albumData = AlbumDataWrapper.DisplayList[i];

					if (albumData != null) {
						PreloadControl.AddDownloadPath("SelectMusic", albumData.ImageLargePath);
					}
				}
			}
				
			LoadingIndicator.Active();

			// The scroll view is built only after the textures arrive, so no album cell shows
			// without its image.
			PreloadControl.PreloadTexture("SelectMusic", () => {
				// 스크롤뷰를 초기화 한다.
				sceneView.SelectMusicMain.ScrollView.InitAlbum(AlbumDataWrapper.GetData(selectAlbumCode).Index);

				LoadingIndicator.Complete();

				SetStateWaitDone();
			});
		}

		void SetStateWaitDone ()
		{
			SetState ((int)SelectMusicScene.STATE.WaitDone);

			// 화면 초기화
			sceneView.Initialize ();
			// Applies the difficulty chosen in SetStateLoadingData to the freshly initialized
			// view.
			SetDifficult(selectDiffcult);

			sceneView.SelectMusicMain.transform.ShowTransform();

			SetState((int)SelectMusicScene.STATE.SelectMusic);

			// Reverses the HideScene call made in OnOpen, once the list is ready.
			SceneControl.ShowScene();
		}


		/// <summary>
		/// Receives the ranking array from SelectMusic: index 0 holds the top player and index 1
		/// holds the current user. Either entry may be null or missing, and each is handled on its
		/// own.
		/// </summary>
		void SelectMusicNextStep (RankingUserInfo[] rankingUserInfo) {

			SetState ((int)SelectMusicScene.STATE.SelectMusicInfo);

			// GameControl.SelectedMusicCode is set beforehand, either by the list tap in
			// SelectMusic or by the fallback in OnUnlock.
			MusicDataWrapper.Data data = MusicDataWrapper.GetData(GameControl.SelectedMusicCode);

			SelectMusicInfoView.Param selectMusicInfoViewParam = new SelectMusicInfoView.Param();
			selectMusicInfoViewParam.title = data.MusicName;
			selectMusicInfoViewParam.difficult = (int)selectDiffcult;
			selectMusicInfoViewParam.star = GameControl.GetRecordStar(data.Code, selectDiffcult);

			selectMusicInfoViewParam.topRank = LocaleControl.GetString(20102058);
			selectMusicInfoViewParam.meRank = LocaleControl.GetString(20102059);
			selectMusicInfoViewParam.bonusScoreHeader = LocaleControl.GetString(30100023);
			selectMusicInfoViewParam.themeBonusHeader = LocaleControl.GetString(30100022);

			// An empty array shows the placeholder but does not call SetPlayMusicTopRank. A null
			// first entry shows the placeholder and reports -1 with score 0.
			if(rankingUserInfo.Length >= 1) {
				if(rankingUserInfo[0] != null) {
					// 1위 랭킹 닉네임
					RankingUserInfo topInfo = rankingUserInfo[0];
					selectMusicInfoViewParam.topNickname = topInfo.nickname;

					// 1위 랭킹 점수
					selectMusicInfoViewParam.topScore = (topInfo.score).ToCommaSeparatedStringI(3);

					// 1위 랭킹 점수 서버에 보내주기
					MusicRankingControl.SetPlayMusicTopRank(data.Code, topInfo.score);
				}
				else {
					// 1위 랭킹 닉네임
					selectMusicInfoViewParam.topNickname = LocaleControl.GetString(30100017);

					// 1위 랭킹 점수
					selectMusicInfoViewParam.topScore = string.Concat(Enumerable.Repeat("-", 7));

					// 1위 랭킹 점수 서버에 보내주기
					MusicRankingControl.SetPlayMusicTopRank(-1, 0);
				}
			}
			else {
				// 1위 랭킹 닉네임
				selectMusicInfoViewParam.topNickname = LocaleControl.GetString(30100017);

				// 1위 랭킹 점수
				selectMusicInfoViewParam.topScore = string.Concat(Enumerable.Repeat("-", 7));
			}

			if(rankingUserInfo.Length >= 2) {
				if(rankingUserInfo[1] != null) {
					// 내 랭킹 닉네임
					RankingUserInfo meInfo = rankingUserInfo[1];
					selectMusicInfoViewParam.meNickname = meInfo.nickname;

					// 내 랭킹 점수
					selectMusicInfoViewParam.meScore = (meInfo.score).ToCommaSeparatedStringI(3);
				}
				else {
					// 내 랭킹 닉네임
					selectMusicInfoViewParam.meNickname = LocaleControl.GetString(30100017);

					// 내 랭킹 점수
					selectMusicInfoViewParam.meScore = string.Concat(Enumerable.Repeat("-", 7));
				}
			}
			else {
				// 내 랭킹 닉네임
				selectMusicInfoViewParam.meNickname = LocaleControl.GetString(30100017);

				// 내 랭킹 점수
				selectMusicInfoViewParam.meScore = string.Concat(Enumerable.Repeat("-", 7));
			}

			Album album = InventoryControl.GetAlbum(data.AlbumCode);

			// A bonus of zero or less shows "-" instead of a formatted number.
			if (album.Bonus > 0) {
				selectMusicInfoViewParam.bonusScore = (album.Bonus).ToCommaSeparatedStringI(3);
			}
			else {
				selectMusicInfoViewParam.bonusScore = "-";
			}

			// Theme levels 0 to 3 map to "-" or one of three locale strings; any other level
			// leaves themeBonus as the Param default.
			switch (album.ThemeLevel) {
				case 0:
					selectMusicInfoViewParam.themeBonus = "-";
					break;
				case 1:
					selectMusicInfoViewParam.themeBonus = LocaleControl.GetString(30100018);
					break;
				case 2:
					selectMusicInfoViewParam.themeBonus = LocaleControl.GetString(30100019);
					break;
				case 3:
					selectMusicInfoViewParam.themeBonus = LocaleControl.GetString(30100020);
					break;
			}

			// Copies the headphone cost that belongs to the selected difficulty; a difficulty
			// outside the three cases leaves the default.
			switch (selectDiffcult) {
				case Difficult.EASY:
					selectMusicInfoViewParam.headphoneCount = MusicDataWrapper.GetData (data.Code).EasyHeadphone;
					break;
				case Difficult.NORMAL:
					selectMusicInfoViewParam.headphoneCount = MusicDataWrapper.GetData (data.Code).NormalHeadphone;
					break;
				case Difficult.HARD:
					selectMusicInfoViewParam.headphoneCount = MusicDataWrapper.GetData (data.Code).HardHeadphone;
					break;
			}

			// The per-difficulty lock check runs only for music whose IsLocked flag is set; other
			// music always shows as unlocked.
			selectMusicInfoViewParam.isLock = data.IsLocked ? GameControl.isLock (data, selectDiffcult) : false;

			sceneView.SelectMusicInfo.refresh(selectMusicInfoViewParam);

			// 앨범 카드 정보 가져오기 및 업데이트
			SelectMusicCardView.Param getCardViewData = GetCardViewData (data);
			sceneView.SelectMusicInfo.CardView.Refresh(getCardViewData);

			// Null card entries, which mark empty member slots from GetCardViewData, are skipped
			// so only real photos are queued under "CardPhoto".
			if (0 < getCardViewData.cardParams.Count) {
				for (int i = 0; i < getCardViewData.cardParams.Count; ++i) {
					CardLargeView.Param cardParam = getCardViewData.cardParams[i];

					if (cardParam != null) {
						PreloadControl.AddDownloadPath("CardPhoto", cardParam.photoPath);
					}
				}
			}

			LoadingIndicator.Active();
			// The info panel, the preview and the subtitle appear together after the photos load.
			// SetSceneTitle runs here, after the state has already become SelectMusicInfo, so it
			// picks the subtitle.
			PreloadControl.PreloadTexture("CardPhoto", () => {
				SetSceneTitle();
				LoadingIndicator.Complete();
				preview.PlayPreview(data);
				sceneView.SelectMusicMain.Inactive();
				sceneView.SelectMusicInfo.Active();
				sceneView.SelectMusicInfo.SetRankingButtonText(LocaleControl.GetString(20404054));
			});

		}


		/// <summary>
		/// With isData false, the music comes from the list's selected index. With isData true, the
		/// caller has already set GameControl.SelectedMusicCode, and the open info panel is hidden
		/// before it reloads.
		/// </summary>
		void SelectMusic (bool isData = false)
		{
			// 곡 선택 사운드 출력
			if (isData == false) {
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

				// 선택된 음악의 데이터 추출
				MusicDataWrapper.Data data = SelectMusicControl.GetDisplayData((short)sceneView.SelectMusicMain.MusicListView.SelectedIndex);

				// 선택된 음악 설정
				GameControl.SelectedMusicCode = data.Code;
			} else {
				if(sceneView.SelectMusicInfo.gameObject.activeInHierarchy) {
					sceneView.SelectMusicInfo.Inactive();
				}
			}

			// 노래 재생 중 노래 선택창으로 돌아갔을 수 있기 때문에 BGM죽이기
			BgmPlayer.StopAll();

			LoadingIndicator.Active();

			// 상위 3개의 랭킹 데이터 가져오기
			GameControl.GetRankTopNMe (GameControl.SelectedMusicCode, selectDiffcult, (int result, MusicRanking rankingInfo) => {
				LoadingIndicator.Complete();
				if (result != 1000) {
				} else {
					SelectMusicNextStep (rankingInfo.rankingUserInfo);
				}

			});
		}

		void OnUpdateUnlockTicket (object[] args)
		{
			// The args are ignored; the text is rebuilt from the current UserControl.PassTicket.
			String unlockTicketText = String.Format (LocaleControl.GetString (30100021), UserControl.PassTicket);
			sceneView.SelectMusicMain.UpdateUnlcokTicket (unlockTicketText);
		}

		void OpenUnlockTicket (SelectMusicListCellView view) {

			SoundFx.Play (AssetPathControl.SOUND_BUTTON_SMALL);

			// 선택된 곡의 음악 데이터
			MusicDataWrapper.Data data = SelectMusicControl.GetDisplayData((short)view.dataIndex);

			MusicUnlockPresenter.Param param = new MusicUnlockPresenter.Param();
			param.selectedCode = data.Code;
			param.difficult = selectDiffcult;
			// The callback does not branch on the result. It refreshes the album info without
			// rebuilding the list, and keeps touch locked until the cell's animation finishes.
			PresenterFactory.Open (PresenterFactory.Type.MusicUnlock, param, (IPresenter.Result result) => {

				unlockMusicCode = data.Code;
				// 해당 음악에 사용된 데이터를 리스팅
				UpdateMusicList (AlbumDataWrapper.GetData (selectAlbumCode).Index, false);

				SceneControl.TouchLock (true);

				view.PlayAnim(() => {
					SceneControl.TouchLock (false);
				});
			});
		}


		// 왼쪽 버튼 이벤트
		void OnLeft ()
		{
			sceneView.SelectMusicMain.ScrollView.PreviousAlbum ();
		}


		// 오른쪽 버튼 이벤트
		void OnRight ()
		{
			sceneView.SelectMusicMain.ScrollView.NextAlbum ();
		}


		// 음악 시작
		void OnStart ()
		{
			SoundFx.Play (AssetPathControl.SOUND_BUTTON_NORMAL);

			// Before the tutorial is complete, both the headphone check and the card inventory
			// check are skipped and the game starts directly.
			if(TutorialControl.IsCompleted) {
				// 보유한 헤드폰이 필요한 헤드폰 수보다 작은지 체크
				int playHeadphone = MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, selectDiffcult);

				// For example, owning 2 headphones when the music needs 3 opens the shortage
				// popup, and confirming it jumps to the headphone tab of the store.
				if(UserControl.Headphone < playHeadphone) {
					ViewControl.OpenShortageHeadphonePopup((bool isOK) => {
						if(isOK) {
							StoreControl.SetStoreTabType (StoreScene.TYPE.Headphone);
							SetStateOpenScene(SceneControl.SCENE_TYPE.Store, false);
						}
					});

					return;
				}

				// A full card inventory, where the count has reached CardInvenMaxCount, blocks the
				// start. Confirming the expand popup opens the store on the diamond tab.
				if(UserControl.CardInvenMaxCount <= InventoryControl.CardMap.Count) {
					PresenterFactory.Type presenterType = PresenterFactory.Type.InventoryExpand;
					InventoryExpandPresenter.Param param = new InventoryExpandPresenter.Param();
					param.type = InventoryExpandPresenter.StateType.GameStart;

					PresenterFactory.Open(presenterType, param, (IPresenter.Result result) => {
						if(result.isOk) {
							StoreControl.SetStoreTabType (StoreScene.TYPE.Diamond);
							LoadingIndicator.Active ();
							SceneControl.OpenScene (SceneControl.SCENE_TYPE.Store);
						}
					});
					return;
				}
			}

			GameControl.PlayMode = GameControl.PLAYMODE_TYPE.Game;

			SetStateInstallCheck();
		}


		void SetStateInstallCheck ()
		{
			SetState((int)STATE.InstallCheck);

			// If the install presenter reports failure, the state stays InstallCheck, and back
			// input then returns to the list.
			PresenterFactory.Open(PresenterFactory.Type.InstallMusic, null, (IPresenter.Result result) => {
				if(result.isOk) {
					SceneControl.IsEnableBackButton = false;

					// Headphones left after paying. For example, 10 owned minus a cost of 3 gives
					// 7, which the top view shows in its consume animation.
					int headphoneCount = UserControl.Headphone - MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, selectDiffcult);
					// Touch stays locked and the back button stays disabled until the fade
					// callback in SetStateGoToIngame restores both.
					SceneControl.TouchLock(true);
					TopView.Instance.PlayConsumeTicket(headphoneCount, () => {
						SetStateGoToIngame();
					}, () => {
						SoundFx.Play(AssetPathControl.SOUND_START_MUSICSELECT);
					});
				}
			});
		}


		// 음악 해금
		void OnUnlock ()
		{
			SoundFx.Play (AssetPathControl.SOUND_BUTTON_SMALL);

			MusicUnlockPresenter.Param param = new MusicUnlockPresenter.Param();
			param.selectedCode = GameControl.SelectedMusicCode;
			param.difficult = selectDiffcult;

			PresenterFactory.Open(PresenterFactory.Type.MusicUnlock, param, (IPresenter.Result result) => {
				if(result.isOk) {
					unlockMusicCode = GameControl.SelectedMusicCode;
					// 해당 음악에 사용된 데이터를 리스팅
					UpdateMusicList (AlbumDataWrapper.GetData (selectAlbumCode).Index, true);

					sceneView.SelectMusicInfo.UnlockMusicComplete();
				}
				else {
					// If the unlock is refused, the selection moves to the music that GameControl
					// names as the next one to clear, and SelectMusic(true) loads its info in
					// place.
					MusicDataWrapper.Data nextMustClearMusic = GameControl.GetMustClearMusic (MusicDataWrapper.GetData(param.selectedCode), selectDiffcult);
					GameControl.SelectedMusicCode = nextMustClearMusic.Code;

					SelectMusic(true);
				}
			});
		}


		// 음악 랭킹 보기
		void OnMusicRanking ()
		{
			SoundFx.Play (AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();

			// The ranking presenter opens only on result 1000; otherwise only the indicator is
			// cleared.
			MusicRankingControl.GetRankTopHundred (GameControl.SelectedMusicCode, selectDiffcult, (int result) => {
				LoadingIndicator.Complete();
				if (result != 1000) {
				} else {
					MusicRankingPresenter.Param param = new MusicRankingPresenter.Param();
					param.difficult = selectDiffcult;
					
					PresenterFactory.Open(PresenterFactory.Type.MusicRanking, param);
				}
			});
		}


		// 인벤토리 보기
		void OnInventory ()
		{
			SoundFx.Play (AssetPathControl.SOUND_BUTTON_NORMAL);

			// Passes the current album so the inventory scene can open on it.
			InventoryControl.SelectedAlbumCode = selectAlbumCode;
			LoadingIndicator.Active ();
			SetStateOpenScene (SceneControl.SCENE_TYPE.Inventory, false);
		}


		void SetStateGoToIngame ()
		{
			SetState((int)STATE.GoToIngame);
			// in music fade out
			preview.StopPreviewWithFadeOut(0.7f); // ingame bgm fade in과 맞춘 시간
			// panel fade out
			Fade.Out(Color.black, 0.5f, () => {
				// The album and difficulty are saved only here, which lets SetStateLoadingData
				// restore them when the player comes back from the game.
				GameControl.SelectedAlbumCode = selectAlbumCode;
				GameControl.SelectedDifficult = selectDiffcult;

				SceneControl.TouchLock(false);
				SceneControl.IsEnableBackButton = true;


				SetStateOpenScene(SceneControl.SCENE_TYPE.IngameLoading, false);
			});
		}


		// 노래 선택으로 돌아가기
		void BackSelectMusic ()
		{
			// Both panels are swapped back before the state changes, so SetSceneTitle sees
			// SelectMusic and shows the plain title.
			sceneView.SelectMusicMain.Active();
			sceneView.SelectMusicInfo.Inactive();

			SetState ((int)STATE.SelectMusic);

			SetSceneTitle();
		}


		void SetSceneTitle() {
			switch(State) {
				case (int)STATE.LoadingData:
				case (int)STATE.Wait:
				case (int)STATE.WaitDone:
				case (int)STATE.SelectMusic:
				default:
					sceneView.SetSceneTitle();
					break;

				case (int)STATE.SelectMusicInfo:
				case (int)STATE.InstallCheck:
				case (int)STATE.GoToIngame:
					sceneView.SetSceneTitle(sceneSubTitleText1);
					break;
			}
		}

		void RefreshMusicView (int index) {
			UpdateMusicList (index);
		}

		void UpdateAlbumInfo () {
			// Formats the album position as one-based. For example, Index 2 out of 5 displayed
			// albums passes 3 and 5.
			String albumMusicCount = String.Format (LocaleControl.GetString (30100015), AlbumDataWrapper.GetData (selectAlbumCode).Index + 1, AlbumDataWrapper.DisplayList.Count);

			int cnt = 0;
			for (int i = 0; i < SelectMusicControl.DisplayList.Count; i++) {
				// Counts the music in the current album that isLock reports as unlocked at the
				// selected difficulty.
				if (!GameControl.isLock (SelectMusicControl.DisplayList[i], selectDiffcult)) {
					cnt++;
				}
			}

			String ableMusicCount = String.Format (LocaleControl.GetString (30100015), cnt, SelectMusicControl.DisplayList.Count);


			int star = 0;
			for (int i = 0; i < SelectMusicControl.DisplayList.Count; i++) {
				star += GameControl.GetRecordStar (SelectMusicControl.DisplayList[i].Code, selectDiffcult);
			}

			string star_max = LocaleControl.GetString (30100016);
			if (selectDiffcult == Difficult.NORMAL) {
				star_max = LocaleControl.GetString (30100116);
			} else if (selectDiffcult == Difficult.HARD) {
				star_max = LocaleControl.GetString (30100216);
			}
			
			// The maximum is three stars per music, so an album of 8 music items passes 24. The
			// format string is picked by difficulty, with EASY falling through to the first one.
			String albumStarCount = String.Format (star_max, star, SelectMusicControl.DisplayList.Count * 3);

			SelectMusicMainView.Param selectMusicMainViewParam = new SelectMusicMainView.Param();

			selectMusicMainViewParam.albumTitle = AlbumDataWrapper.GetData (selectAlbumCode).Name;
			selectMusicMainViewParam.albumMusicCount = albumMusicCount;
			selectMusicMainViewParam.ableMusicCountTitle = String.Format (LocaleControl.GetString (30100002) + " : ");
			selectMusicMainViewParam.ableMusicCount = ableMusicCount;
			selectMusicMainViewParam.albumStarCountTitle = String.Format (LocaleControl.GetString (30100003) + " : ");
			selectMusicMainViewParam.albumStarCount = albumStarCount;
			selectMusicMainViewParam.unlockTicketCount = String.Format (LocaleControl.GetString (30100021), UserControl.PassTicket);
			selectMusicMainViewParam.difficult = (int)selectDiffcult;

			sceneView.SelectMusicMain.Refresh(selectMusicMainViewParam);
		}

		void UpdateMusicList(int index, bool isRefreshMusicList = true) {

			// The index refers to AlbumDataWrapper.DisplayList, so it must lie within that list's
			// range.
			selectAlbumCode = AlbumDataWrapper.DisplayList[index].Code;
			SelectMusicControl.UpdateDisplayList (selectAlbumCode);
			UpdateAlbumInfo();

			if (isRefreshMusicList==true) {
				int listIndex = 0;
				// The loop overwrites listIndex on every unlocked entry, so it ends on the last
				// unlocked music. For example, the locks [no, no, yes, yes] select index 1. If
				// every music is locked, index 0 is selected.
				for (int i = 0; i < SelectMusicControl.DisplayList.Count; i++) {
					if (!GameControl.isLock (SelectMusicControl.DisplayList[i], selectDiffcult)) {
						listIndex = i;
					}
				}
				sceneView.SelectMusicMain.MusicListView.SelectedIndex = listIndex;
				RefreshMusicList();
			}
		}

		void RefreshMusicList ()
		{
			int count = SelectMusicControl.DisplayList.Count;

			// 신형 리스트뷰
			sceneView.SelectMusicMain.MusicListView.SetSlot(count, (view, index) => {
				return GetMusicListViewData(SelectMusicControl.DisplayList[index], view.GetParam());
			});
		}


		SelectMusicListCellView.Param GetMusicListViewData (MusicDataWrapper.Data data, SelectMusicListCellView.Param shared = null)
		{
			// Reuses the caller's Param when one is given, so every field below is overwritten on
			// each call to avoid stale values from a previous cell.
			SelectMusicListCellView.Param param = shared != null ? shared : new SelectMusicListCellView.Param ();
			param.index = data.Index;
			param.title = data.MusicName;
			param.star = GameControl.GetRecordStar (data.Code, selectDiffcult);
			param.isLock = data.IsLocked ? GameControl.isLock (data, selectDiffcult) : false;
			param.isEvent = data.IsEvent (TimeControl.CurrentTime);
			param.isDaily = SelectMusicControl.IsDaily (data.Code, selectDiffcult);
			// Marks a cell as selected when the music's Index equals the list view's
			// SelectedIndex.
			param.isSelect = data.Index == sceneView.SelectMusicMain.MusicListView.SelectedIndex ? true : false;
			param.difficult = (int)selectDiffcult;

			return param;
		}


		// 난이도 버튼 클릭
		void OnDifficult (GameObject go)
		{
			// The button's GameObject name must parse as an integer, or Int32.Parse throws. Names
			// other than 0, 1 and 2 change nothing but still show the toast with an empty
			// difficulty string.
			int num = Int32.Parse (go.name);
			string difficultStr = String.Empty;
			switch (num) {
				case 0:
					SoundFx.Play (AssetPathControl.SOUND_BUTTON_SMALL);
					SetDifficult (Difficult.EASY);
					difficultStr = LocaleControl.GetString (31300003);
					break;
				case 1:
					SoundFx.Play (AssetPathControl.SOUND_BUTTON_SMALL);
					SetDifficult (Difficult.NORMAL);
					difficultStr = LocaleControl.GetString (31300004);
					break;
				case 2:
					SoundFx.Play (AssetPathControl.SOUND_BUTTON_SMALL);
					SetDifficult (Difficult.HARD);
					difficultStr = LocaleControl.GetString (31300005);
					break;
			}

			difficultStr = string.Format(LocaleControl.GetString (20403118), difficultStr);
			Toast.Active (difficultStr, ViewControl.ToastTouchable, ViewControl.ToastTime, null);


			// 선택된 난이도의 별 수에 따라 별 개수 출력
			UpdateMusicList(AlbumDataWrapper.GetData(selectAlbumCode).Index);
		}


		// 난이도 설정
		void SetDifficult (Difficult difficult)
		{
			// Only stores the difficulty and updates the buttons; callers refresh the lists and
			// counts themselves.
			selectDiffcult = difficult;
			sceneView.RefreshDifficult((int)selectDiffcult);
		}


		// Get 앨범 카드 정보
		SelectMusicCardView.Param GetCardViewData (MusicDataWrapper.Data musicData) {
			// A null music returns null instead of a Param.
			if (musicData != null) {
				SelectMusicCardView.Param param = new SelectMusicCardView.Param ();

				// 앨범 데이터를 추출
				Album album = InventoryControl.GetAlbum(musicData.AlbumCode);
				AlbumDataWrapper.Data data = album.Data;

				// 멤버 수
				Int16 memberCount = data.MemberCount;
				param.memberCount = memberCount;

				// 데이터 초기화
				param.cardParams = new List<CardLargeView.Param> ();
				param.artistName = new List<string> ();
				// Creates one slot per album member, so album.Cards and album.Artists must each
				// hold at least MemberCount entries. An empty card slot adds null to keep the card
				// and artist lists aligned by index.
				for (int i = 0; i < memberCount; ++i) {
					// 카드 파라미터 설정
					if (album.Cards[i] != null) {
						param.cardParams.Add(ViewControl.GetCardLargeParam (album.Cards [i], true));
					} else {
						param.cardParams.Add (null);
					}
					param.artistName.Add (album.Artists [i].Name);
				}

				return param;
			}
			return null;
		}
	}
}

/*
 * Drives the post-play results screen as a chain of states, each step starting the next when its
 * animation, popup or server call finishes. OnOpen reads the shared GameControl results, fills the
 * view and enters the chain. The chain then runs through stage completion, animated score
 * counters, combo and perfect stamps, best-artist and new-record popups, rewards, weekly league
 * rank changes and the condition store, and ends in Complete. Animation steps run as state tasks
 * that check their condition each time they run, and all of them read the isAnimationSkip flag to
 * jump to the end. Retry, exit and lobby then leave the scene, and retry first spends headphones.
 */
using UnityEngine;
using Ext.Unity3D;
using Ext.Collection;
using Ext.String;
using Mina.Wrapper;
using static Quaretra.Network.Client;
using Quaretra.Network.Model.Entity;
using System.Collections.Generic;
using System;


namespace Quaretra
{
	public class ResultScene : Scene
	{
		/// <summary>
		/// The declaration order matters: OnBack and GetStateComplete test State &lt; Complete, so
		/// every step before Complete blocks the back key and the score tabs, while Complete, Leave
		/// and NextScene allow them.
		/// </summary>
		public enum STATE
		{
			Wait,
			WaitDone,
			CompleteStage,
			MusicGetRank,
			StarAnim,
			ScoreAnim,
			StageAnim,
			ComboMarkerAnim,
			PerfectMarkerAnim,
			BestArtist,
			NewRecord,
			ResultReward,
			LeagueWeeklyRank,
			LeagueWeeklyReversal,
			LeagueWeeklyReward,
			ConditionStore,
			Complete,
			Leave,
			NextScene
		}


		private ResultView		sceneView;
		private List<ScoreAnim>	artistScoreAnims;
		/// <summary>
		/// Parallel to artistScoreAnims and hitScoreAnims: hitScores holds the final count for each
		/// hit bar, in the same order as notes.
		/// </summary>
		private List<int>		artistScores;
		private List<ScoreAnim>	hitScoreAnims;
		private List<int>		hitScores;


		/// <summary>
		/// Snapshot of the player's weekly league ranking, taken before the rank request, so the
		/// reversal step can compare the old rank with the new one.
		/// </summary>
		private LeagueWeeklyControl.WeeklyRanking PrevRanking = null;
		private MusicRankingControl.MusicRanking WorldRanker;

		/// <summary>
		/// Four hit-type entries kept in a fixed order (index 0 to 3 are super perfect, perfect,
		/// good, miss), unlike ResultControl.NoteList, which gets sorted.
		/// </summary>
		private List<ResultControl.Note> notes;
		private bool isComplete;


		/// <summary>
		/// Per-bar counter animation state: AnimTime is how long the bar takes to fill, and
		/// Progress is the elapsed fraction clamped to 0..1, which the views multiply by the final
		/// value.
		/// </summary>
		class ScoreAnim
		{
			public float AnimTime;
			public float Progress;
			public bool  IsPlaying;


			public ScoreAnim()
			{
				this.AnimTime	= 0.0f;
				this.Progress	= 0.0f;
				this.IsPlaying	= true;
			}
		}


		#region	Framework
		/// <summary>
		/// Sets up sound, touch lock, event bindings and every view before starting the state
		/// chain; SetStateWait must come last because the chain reads the animation lists built by
		/// InitContents and InitNote.
		/// </summary>
		protected override void OnOpen()
		{
			Capabilities.Add("topView", null);

			// BGM 재생
			BgmPlayer.PlaySingle(AssetPathControl.BGM_RESULT, true, 0.7f);

			TopView.Instance.ShowTouchLock();
			// While the touch lock is shown, any touch calls OnAnimationSkip, so tapping the
			// screen speeds up the result animations.
			TopView.Instance.AddFunctionTouchLock(OnAnimationSkip);

			sceneView = SceneViewComponent as ResultView;

			// 이벤트 바인딩
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.HitScore,		(int evt, object arg) => OnHitScore());
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.ArtistScore,		(int evt, object arg) => OnArtistScore());
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.Skip,			(int evt, object arg) => OnAnimationSkip());
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.Retry,			(int evt, object arg) => OnRetry());
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.Exit,			(int evt, object arg) => OnExit());
			sceneView.BindEvent<ResultView.EVENT>(ResultView.EVENT.Lobby,			(int evt, object arg) => OnLobby());
			sceneView.MusicView.BindEvent<ResultMusicView.EVENT>(ResultMusicView.EVENT.StarSound, (int evt, object arg) => OnStarSound((string)arg));
			sceneView.ScoreView.BindEvent<ResultScoreView.EVENT>(ResultScoreView.EVENT.StampSound, (int evt, object arg) => OnStampSound((string)arg));

			// memberCount comes from the card score list, so the artist bars and their animations
			// match it one to one.
			GameControl.Results results = GameControl.ResultsInstance;
			int memberCount = results.CardScoresWithScore.Count;
			
			InitMusic();
			InitContents(memberCount);
			InitNote();
			InitScore();

			// The headphone cost of the selected music and difficulty is passed to the view, which
			// shows it on the retry control.
			int playHeadphneCnt = MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, GameControl.SelectedDifficult);
			sceneView.InitView(playHeadphneCnt);

			SetSceneTitle();
			
			SetStateWait();
        }

		protected override void OnClose()
		{
            // Only the Skip, Retry and Exit events are unbound here; the other bindings made in
            // OnOpen stay attached to the view.
            SceneControl.IsUpdateGC = true;

            // 이벤트 바인딩 해제
            sceneView.RemoveEvent<ResultView.EVENT>(ResultView.EVENT.Skip);
			sceneView.RemoveEvent<ResultView.EVENT>(ResultView.EVENT.Retry);
			sceneView.RemoveEvent<ResultView.EVENT>(ResultView.EVENT.Exit);
		}

		/// <summary>
		/// The back key does nothing until the chain reaches Complete; after that it behaves like
		/// the exit button.
		/// </summary>
		protected override void OnBack()
		{
			if(State < (int)STATE.Complete)
				return;

			OnExit();
		}

		/// <summary>
		/// Runs every update: it refreshes the auto-sleep setting and, while a fade-out is active,
		/// steps the music volume down.
		/// </summary>
		protected override void OnUpdate()
		{
			// 화면 자동 종료 갱신
			SleepTimeoutWrapper.UpdateSystemSetting();

			if(isStopBgmWithFadeOut)
				UpdateStopBgmVolume();
		}
		#endregion


		#region Scene Title
		void SetSceneTitle()
		{
            string title = LocaleControl.GetString(20102008);

			sceneView.SetSceneTitle(title);
		}
		#endregion


		#region DeinteligentOutStopBgm
		private bool isStopBgmWithFadeOut;
		private float stopBgmWithFadeOutStartSec;
		private float stopBgmWithFadeOutLengthSec;
		private float stopBgmWithFadeOutStartVolume;

		/// <summary>
		/// Volume falls linearly from the start volume to zero over the fade length. For example,
		/// with a length of 0.4 s, 0.1 s in gives progress 0.25 and volume 0.75. Once progress
		/// reaches 1 the music stops and the fade flag is cleared.
		/// </summary>
		private void UpdateStopBgmVolume()
		{
			if(!isStopBgmWithFadeOut)
				return;

			float current = Time.time - stopBgmWithFadeOutStartSec;
			float progress = current / stopBgmWithFadeOutLengthSec;
			
			if(1.0f <= progress)
			{
				StopBgm();
				return;
			}

			float volume = 1.0f - progress;
			volume *= stopBgmWithFadeOutStartVolume;

			// When background music is turned off in the sound settings, volume is forced to 0 for
			// the rest of the fade.
			if(SoundControl.isBGM == false)
			{
				volume = 0.0f;
			}

			BgmPlayer.SetVolume(volume);
		}

		/// <summary>
		/// Records the start time and length; the actual fading happens in UpdateStopBgmVolume,
		/// called from OnUpdate.
		/// </summary>
		private void StopBgmWithFadeOut(float length)
		{
			isStopBgmWithFadeOut = true;
			stopBgmWithFadeOutStartSec = Time.time;

			stopBgmWithFadeOutLengthSec = length;
			stopBgmWithFadeOutStartVolume = 1.0f;

			if (stopBgmWithFadeOutStartVolume <= 0)
				StopBgm();
		}

		private void StopBgm()
		{
			BgmPlayer.StopAll();
			isStopBgmWithFadeOut = false;
		}
		#endregion


		#region Init contents
		/// <summary>
		/// Fills the music panel from the selected music: album image, title, difficulty and the
		/// star count earned in this play.
		/// </summary>
		void InitMusic()
		{
			MusicDataWrapper.Data	music	= GameControl.SelectedMusic;
			GameControl.Results	results	= GameControl.ResultsInstance;
			
			ResultMusicView.Param param = new ResultMusicView.Param();
			param.albumPath		= AlbumDataWrapper.GetData(music.AlbumCode).ImageSmallPath;
			param.musicTitle	= music.MusicName;
			param.starCount		= results.StarCount;
			param.difficult		= (int)GameControl.SelectedDifficult;

			sceneView.MusicView.Refresh(param);
		}

		/// <summary>
		/// Builds one static item and one ScoreAnim per artist. The first entry's score is the
		/// reference for the bars, so the list must not be empty.
		/// </summary>
		void InitContents(int memberCount)
		{
			GameControl.Results results = GameControl.ResultsInstance;
			List<CardScore> cardScoreList = results.CardScoresWithScore;

			artistScoreAnims = new List<ScoreAnim>(memberCount);
			List<ResultArtistScoreItemView.StaticParam> items = new List<ResultArtistScoreItemView.StaticParam>(memberCount);

			for (int i = 0; i < memberCount; i++)
			{
				artistScoreAnims.Add(new ScoreAnim());
				// Only the first artist is flagged as best, and only when it has a card.
				items.Add(GetCardScoreItemStaticData(cardScoreList[i], i == 0 && cardScoreList[i].CardItem != null));
			}

			int bestScore = cardScoreList[0].Score;

			// The view calls this provider on each refresh. It reuses the view's own param and
			// sets the displayed score to the final score times that artist's current animation
			// progress.
			sceneView.ScoreView.ArtistScoreView.SetData(items, (view, index) =>
			{
				CardScore cardScore = cardScoreList[index];
				ScoreAnim anim = artistScoreAnims[index];

				return GetCardScoreItemDynamicData(cardScore, bestScore, anim.Progress, view.GetParam());
			});
		}

		/// <summary>
		/// Copies the note data from ResultControl, writes this play's hit counts into both lists,
		/// then sorts NoteList by count so its first entry holds the largest count. notes keeps its
		/// fixed order for the labels and bars.
		/// </summary>
		void InitNote()
		{
			GameControl.Results results = GameControl.ResultsInstance;

			ResultControl.ClearNoteList();
			
			notes = new List<ResultControl.Note>();

			for(int i = 0; i < 4; i++)
			{
				ResultControl.Note note = new ResultControl.Note(i);
				note.IsBest		= ResultControl.NoteList[i].IsBest;
				note.Count		= ResultControl.NoteList[i].Count;
				
				notes.Add(note);
			}

			notes[0].Count = ResultControl.NoteList[0].Count = ResultControl.NoteList[0].Count = results.SPerfectCount;
			notes[1].Count = ResultControl.NoteList[1].Count = ResultControl.NoteList[1].Count = results.PerfectCount;
			notes[2].Count = ResultControl.NoteList[2].Count = ResultControl.NoteList[2].Count = results.GoodCount;
			notes[3].Count = ResultControl.NoteList[3].Count = ResultControl.NoteList[3].Count = results.MissCount;
			
			// Descending sort by Count: for counts 300, 100, 20, 0, NoteList[0] ends up with 300.
			// SetStateScoreAnim uses that value as the reference for every hit bar.
			ResultControl.NoteList.Sort((l, r) => {
				return l.Count < r.Count ? 1 : l.Count > r.Count ? -1 : 0;
			} );


			for (int i = 0; i < notes.Count; i++)
			{
				ResultControl.Note note = notes[i];
				string name = string.Empty;

				// The label follows each note's own Index, so HitScoreItem[i] shows the hit type
				// stored at notes[i].
				switch (note.Index)
				{
					case 0:
						name = LocaleControl.GetString(30210001);
						break;
					case 1:
						name = LocaleControl.GetString(30210002);
						break;
					case 2:
						name = LocaleControl.GetString(30210003);
						break;
					case 3:
						name = LocaleControl.GetString(30210000);
						break;
				}

                sceneView.ScoreView.HitScoreItem[i].SetHitName(name);
			}

			// Four animations, one per hit type, in the same order as notes and HitScoreItem.
			hitScoreAnims = new List<ScoreAnim>(4);
			
			for (int i = 0; i < 4; i++)
				hitScoreAnims.Add(new ScoreAnim());
		}

		/// <summary>
		/// Full combo means no misses; good hits still count as a combo.
		/// </summary>
		bool IsAllCombo()
		{
			bool isAllCombo = false;

			GameControl.Results results = GameControl.ResultsInstance;

			if (results.MissCount > 0)
			{
				isAllCombo = false;
			}

			else
			{
				isAllCombo = true;
			}

			return isAllCombo;
		}

		/// <summary>
		/// All perfect requires zero misses and zero goods; both perfect grades are allowed.
		/// </summary>
		bool IsAllPerfect()
		{
			bool isAllPerfect = false;

			GameControl.Results results = GameControl.ResultsInstance;

			if (0 < results.MissCount || 0 < results.GoodCount)
			{
				isAllPerfect = false;
			}
			else
			{
				isAllPerfect = true;
			}

			return isAllPerfect;
		}

		void InitScore()
		{
			ResultScoreView.Param param = new ResultScoreView.Param();

			param.artistScoreText	= LocaleControl.GetString(20404042);
			param.hitScoreText		= LocaleControl.GetString(20404043);

			sceneView.ScoreView.Init(param);
		}
		#endregion


		#region State
		/// <summary>
		/// Shows the loading indicator and waits for the view hierarchy to finish loading. The task
		/// does nothing until IsDoneHierarchy is true, so it depends on being run repeatedly.
		/// </summary>
		void SetStateWait()
		{
			SetState((int)STATE.Wait);


			LoadingIndicator.Active();
			AddStateTask(() =>
			{
				if (sceneView.IsDoneHierarchy)
				{
					LoadingIndicator.Complete();
					SetStateWaitDone();
				}
			} );
		}

		/// <summary>
		/// Closes the fade and goes straight to reporting the stage completion.
		/// </summary>
		void SetStateWaitDone()
		{	
			SetState((int)STATE.WaitDone);

			LoadingIndicator.Complete();
			Fade.Close();

			SetStateCompleteStage();
		}

		void SetStateCompleteStage()
		{
			SetState((int)STATE.CompleteStage);

			GameControl.Results     results     = GameControl.ResultsInstance;
			MusicDataWrapper.Data   musicData   = GameControl.SelectedMusic;

            LoadingIndicator.Active();

			// Reports the stage clear to the server. Success updates the store purchase conditions
			// for the result screen and the game clear, then continues. Any other code is passed
			// to ApiExceptControl and the chain stops.
			GameControl.StageComplete(result => {
				LoadingIndicator.Complete();

				switch(result)
				{
				case ResponseCode.Success:
					StoreControl.ConditionIncrease(PrintSight.Result, ActionType.Entry);
					StoreControl.ConditionIncrease(PrintSight.None, ActionType.GameClear);
					SetStateMusicGetRank();
					break;
				
				default:
					ApiExceptControl.Except(NetworkHandler.lastErrorCode);
					break;
				}
			} );
		}

		/// <summary>
		/// The music rank step only hands over to the star animation; it does no work of its own.
		/// </summary>
		void SetStateMusicGetRank()
		{
			SetState((int)STATE.MusicGetRank);

			PlayStarAnim();
		}

		void PlayStarAnim()
		{
			SetState((int)STATE.StarAnim);

			GameControl.Results results = GameControl.ResultsInstance;
			sceneView.MusicView.StartAnim();
			
			SetStateScoreAnim();
		}

		/// <summary>
		/// Sets each bar's duration in proportion to its final value, so all bars count at the same
		/// speed and smaller values finish sooner.
		/// </summary>
		void SetStateScoreAnim()
		{
			SetState((int)STATE.ScoreAnim);

			SoundFx.Play(AssetPathControl.SOUND_RESULTSCORE2S);

			GameControl.Results results = GameControl.ResultsInstance;

            List<CardScore> cardScoreList = results.CardScoresWithScore;

			float bestScore = cardScoreList[0].Score;

			for (int i = 0; i < cardScoreList.Count; i++)
			{
				CardScore	cardScore = cardScoreList[i];
				ScoreAnim	anim = artistScoreAnims[i];

				// Example: with ScoreAnimTime 2 s and a best score of 1000, an artist with 500
				// gets 1 s. A zero score gets the full 2 s instead of a zero duration.
				anim.AnimTime = 0 < cardScore.Score ?
					sceneView.ScoreAnimTime * (cardScore.Score / bestScore) : 
                    sceneView.ScoreAnimTime;
            }

			hitScores = new List<int>();
			
			// Float reference taken from the largest hit count in the sorted NoteList, so count /
			// bestCount below is a real division and not an integer one.
			float bestCount = ResultControl.NoteList[0].Count;
			
			for (int i = 0; i < hitScoreAnims.Count; i++)
			{
				int count = notes[i].Count;

				hitScores.Add(count);

				// With counts 300, 100, 20, 0 and ScoreAnimTime 2 s, the durations are 2, about
				// 0.67, about 0.13 and 2 s (zero counts get the full time).
				hitScoreAnims[i].AnimTime = 0 < count ? 
					sceneView.ScoreAnimTime * (count / bestCount) : 
                    sceneView.ScoreAnimTime;
			}

			sceneView.ScoreView.SetTotalScoreActive();
			float totalScoreProgress = 0.0f;

			bool isIngameScoreDone	= false;
			bool isTotalScoreDone	= false;
			bool isHitScoreDone		= false;

			float startTime = Time.time;

			// Each run advances the three counter groups until each one reports it is done. A
			// finished group is no longer updated, and once all three are done the stamp sequence
			// starts.
			AddStateTask(() =>
			{
				float time = Time.time - startTime;

				// Skipping fixes the elapsed time at 5 seconds, so every counter whose duration is
				// at most 5 seconds is completed on this run.
				if(isAnimationSkip)
					time = 5.0f;

				if(isIngameScoreDone == false)
					isIngameScoreDone = IngameArtistScoreAnim(time);
				
				if(isHitScoreDone == false)
					isHitScoreDone = IngameHitScoreAnim(time);

				if(isTotalScoreDone == false)
					isTotalScoreDone = TotalScoreAnim(out totalScoreProgress, time);

				if(isIngameScoreDone && isHitScoreDone && isTotalScoreDone)
					PlayAllCombo();
			} );
		}

		/// <summary>
		/// The full combo stamp plays only when IsAllCombo holds; otherwise the chain moves
		/// straight to the all-perfect check.
		/// </summary>
		void PlayAllCombo()
		{
			SetState((int)STATE.ComboMarkerAnim);

			if (IsAllCombo() == true)
			{
				sceneView.ScoreView.PlayAllCombo();
				SoundFx.Play(AssetPathControl.SOUND_STAMP_INGAME);
				
				AddStateTask(() =>
				{
					if(isAnimationSkip)
						sceneView.ScoreView.AllComboAni[sceneView.ScoreView.AllComboAni.clip.name].normalizedTime = 1.0f;

					if(sceneView.ScoreView.AllComboAni.isPlaying == false)
						PlayAllPerfect();
				} );
			}

			else
			{
				PlayAllPerfect();
			}
		}

		/// <summary>
		/// Same pattern as PlayAllCombo: it plays the perfect stamp only for an all-perfect result,
		/// then waits for the clip to end or be skipped.
		/// </summary>
		void PlayAllPerfect()
		{
			SetState((int)STATE.PerfectMarkerAnim);

			if (IsAllPerfect() == true)
			{
				sceneView.ScoreView.PlayAllPerfect();
				SoundFx.Play(AssetPathControl.SOUND_STAMP_INGAME);
				
				AddStateTask(() =>
				{
					if(isAnimationSkip)
						sceneView.ScoreView.AllPerfectAni[sceneView.ScoreView.AllPerfectAni.clip.name].normalizedTime = 1.0f;

					if(sceneView.ScoreView.AllPerfectAni.isPlaying == false)
						PlayCleared();
				} );
			}
			else
			{
				PlayCleared();
			}
		}

		/// <summary>
		/// Plays the cleared stamp. When it ends, it raises the first canvas's sorting order, hides
		/// the marker particles and moves on to the best artist step.
		/// </summary>
		void PlayCleared()
		{
			SetState((int)STATE.Wait);

			sceneView.ScoreView.PlayCleared();

			AddStateTask(() =>
			{
				if (isAnimationSkip)
				{
					// On skip, sound effects still playing are stopped together with the stamp
					// clip.
					SoundFx.StopAll();
					sceneView.ScoreView.ClearedAni[sceneView.ScoreView.ClearedAni.clip.name].normalizedTime = 1.0f;
				}

				if(sceneView.ScoreView.ClearedAni.isPlaying == false)
				{
					sceneView.Canvases[0].sortingOrder = 1;
					
					sceneView.HideMarkerParticles();
					ShowBestArtist();
				}
			} );
		}

		/// <summary>
		/// Updates every artist bar's progress from the shared elapsed time, then reports done only
		/// when no bar is still playing. An empty list would give false.
		/// </summary>
		bool IngameArtistScoreAnim(float time)
		{
			bool isDone = false;

			foreach(ScoreAnim anim in artistScoreAnims)
			{
				anim.Progress = Mathf.Clamp01(time / anim.AnimTime);

				if(1.0f <= anim.Progress)
					anim.IsPlaying = false;
			}

			foreach (ScoreAnim anim in artistScoreAnims)
			{
				if (anim.IsPlaying)
				{
					isDone = false;
					break;
				}
				else
				{
					isDone = true;
				}
			
			}

			sceneView.ScoreView.ArtistScoreView.Refresh();

			return isDone;
		}

		/// <summary>
		/// Same progress and done logic as the artist bars, and it also collects each progress
		/// value for RefreshHitScore.
		/// </summary>
		bool IngameHitScoreAnim(float time)
		{
			bool isDone = false;

			List<float> p = new List<float>();

			foreach(ScoreAnim anim in hitScoreAnims)
			{
				anim.Progress = Mathf.Clamp01(time / anim.AnimTime);
				p.Add(anim.Progress);

				if (1.0f <= anim.Progress)
					anim.IsPlaying = false;
			}
			

			foreach (ScoreAnim anim in hitScoreAnims)
			{
				if (anim.IsPlaying)
				{
					isDone = false;
					break;
				}
				else
				{
					isDone = true;
				}
			
			}

			RefreshHitScore(hitScores, p);

			return isDone;
		}

		/// <summary>
		/// Shows each bar's count as its final count times its progress, truncated. For example,
		/// 300 at progress 0.5 shows 150, and values of 0 or less show "0".
		/// </summary>
		void RefreshHitScore(List<int> scores, List<float> progress)
		{
			for (int i = 0; i < sceneView.ScoreView.HitScoreItem.Length; i++)
			{ 
				int score = (int)(scores[i] * progress[i]);

				if (score > 0)
					sceneView.ScoreView.HitScoreItem[i].SetHitScore(score.ToCommaSeparatedStringI(3));
				else
					sceneView.ScoreView.HitScoreItem[i].SetHitScore("0");
			}
		}

		/// <summary>
		/// The total counter has its own duration, TotalAnimTime, separate from the per-bar
		/// durations; the view scales the total score by progress.
		/// </summary>
		bool TotalScoreAnim(out float progress, float time)
		{
			bool isDone = false;

			GameControl.Results results = GameControl.ResultsInstance;

			progress = Mathf.Clamp01(time / sceneView.TotalAnimTime);
			sceneView.ScoreView.SetTotalScore(results.TotalScore, progress);

			if (1.0f <= progress)
				isDone = true;

			return isDone;
		}

		/// <summary>
		/// Only the first score entry is considered, and the popup appears only if that entry has a
		/// card. The large card image is preloaded first, and closing the popup continues to the
		/// new record step.
		/// </summary>
		void ShowBestArtist()
		{
			SetState((int)STATE.BestArtist);

			GameControl.Results	results	= GameControl.ResultsInstance;
			CardScore bestArtistInfo = results.CardScoresWithScore[0];

			if (bestArtistInfo.CardItem != null )
			{
				LoadingIndicator.Active();
				PreloadControl.PreloadTexture(bestArtistInfo.CardItem.Data.LargeImagePath, () =>
				{
					BestArtistPopup.Param param = new BestArtistPopup.Param();
					param.icon			= LocaleControl.GetString(300, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
                    param.title			= LocaleControl.GetString(300, LocaleControl.LanguageBuiltInType, LocaleType.Title);
                    param.btnOkText		= LocaleControl.GetString(300, LocaleControl.LanguageBuiltInType, LocaleType.Button);
					param.useBtnClose	= false;
					param.cardParam		= ViewControl.GetCardLargeParam(bestArtistInfo.CardItem, true);
					param.bestArtistPath = ArtistDataWrapper.GetData(bestArtistInfo.ArtistData.Code).BestArtistImagePath;
					param.score			= bestArtistInfo.Score;


					// The first callback runs on the popup button and advances the chain; the
					// second clears the loading indicator.
					Popup.OpenByScene("Popup_Best_Artist", param, (pop, btn) => {
						SetStateNewRecord();
					}, (popup) => {
						LoadingIndicator.Complete();
					});
				});
			}
			else
			{
				SetStateNewRecord();
			}
        }

		/// <summary>
		/// Shows the new record popup only when the result is flagged as a new record and the music
		/// data exists; otherwise it goes straight to the rewards.
		/// </summary>
		void SetStateNewRecord()
		{
			SetState((int)STATE.NewRecord);

			GameControl.Results			gameResult	= GameControl.ResultsInstance;
			MusicDataWrapper.Data	musicData	= GameControl.SelectedMusic;

			if(gameResult.IsNewRecord && musicData != null)
			{
				AlbumDataWrapper.Data	albumData	= AlbumDataWrapper.GetData( musicData.AlbumCode );

				LoadingIndicator.Active();

                PreloadControl.PreloadTexture(albumData.ImageSmallPath, () =>
                {
					NewRecordPopup.Param param = new NewRecordPopup.Param();
					param.icon = LocaleControl.GetString(301, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
					param.btnOkText = LocaleControl.GetString(301, LocaleControl.LanguageBuiltInType, LocaleType.Button);
					param.albumPath = albumData.ImageLargePath;
					param.albumTitle = musicData.MusicName;
					param.score = gameResult.TotalScore.ToCommaSeparatedStringI(3);
					param.useBtnClose = false;
					// A total equal to the stored top score for this music also counts, so ties
					// get the world record title and flag.
					if (gameResult.TotalScore >= MusicRankingControl.GetPlayMusicTopScore(musicData.Code)) { 
						param.title = LocaleControl.GetString(20102009);
						param.isWorldRecord = true;
					}
					else {
						param.title = LocaleControl.GetString(20102010);
						param.isWorldRecord = false;
					}
					Popup.OpenByScene("Popup_New_Record", param, (pop, btn) => {
						SetStateResultReward();
					}, (popup) => {
						LoadingIndicator.Complete();
					});
				});
            }
			else
            {
				SetStateResultReward();
			}
        }
		#endregion


		#region Result Reward
		/// <summary>
		/// Opens the reward presenter for all view types; its close callback continues to the
		/// weekly league rank.
		/// </summary>
		void SetStateResultReward()
		{
			SetState((int)STATE.ResultReward);

			ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false);

			ProvidePresenter.Open(() => 
			{
				SetStateLeagueWeeklyRank();
			}, "all");
		}
		#endregion


		#region LeagueWeekly
		/// <summary>
		/// The ranking is saved before the server call so the reversal step can compare the old
		/// rank with the new one. If the call fails, its error is shown and the game restarts.
		/// </summary>
		public void SetStateLeagueWeeklyRank()
		{
			SetState((int)STATE.LeagueWeeklyRank);

			PrevRanking = LeagueWeeklyControl.League.MyRanking;

			LoadingIndicator.Active();
			
			LeagueWeeklyControl.GetRank(responseCode =>
			{
				LoadingIndicator.Complete();

				switch(responseCode)
				{
				case ResponseCode.Success:
					SetStateLeagueRankingReversal();
					break;
				
				default:
					ApiExceptControl.Except(NetworkHandler.lastErrorCode);
					break;
				}
			} );
		}

		/// <summary>
		/// A smaller Rank number is the better place, so a lower new Rank means the player moved
		/// up. The neighbouring entry at Rank ± 1 in RankingList is the player they passed or who
		/// passed them. When the rank is unchanged, ranking stays null and the popup is skipped.
		/// </summary>
		void SetStateLeagueRankingReversal()
		{
			SetState((int)STATE.LeagueWeeklyReversal);

			LeagueWeeklyControl.WeeklyRanking myRanking = LeagueWeeklyControl.League.MyRanking;
			LeagueWeeklyControl.WeeklyRanking ranking = null;
			LeagueWeeklyControl.RankState state = LeagueWeeklyControl.RankState.Freeze;
			
			if( myRanking.Rank != PrevRanking.Rank )
			{
				if( myRanking.Rank < PrevRanking.Rank )
				{
					state		= LeagueWeeklyControl.RankState.Up;
					ranking		= LeagueWeeklyControl.League.RankingList[myRanking.Rank + 1];
				}
				else
				{
					state		= LeagueWeeklyControl.RankState.Down;
					ranking		= LeagueWeeklyControl.League.RankingList[myRanking.Rank - 1];
				}
			}

			if(ranking != null)
            {
                // 튜토리얼이 진행중일떄는 순위 변동 팝업 오픈 안함.
                if( TutorialControl.IsCompleted == false )
                {
                    SetStateLeagueWeeklyReward();
                    return;
                }

				// Both profiles are queued for preloading, and the popup opens only after all
				// textures of the Ranking size type have loaded.
				myRanking.Preload(PreloadControl.ProfileSizeType.Ranking);
				ranking.Preload(PreloadControl.ProfileSizeType.Ranking);

				LoadingIndicator.Active();
				PreloadControl.PreloadTexture(PreloadControl.ProfileSizeType.Ranking, () =>
				{
					LoadingIndicator.Complete();

					LeagueWeeklyReversalPopup.Param param = new LeagueWeeklyReversalPopup.Param();
					param.title		= LocaleControl.GetString(6063, LocaleType.Title);
					param.btnOkText = LocaleControl.GetString(6063, LocaleType.Button);
					
					// The two branches swap which of the two entries is shown on top and which
					// message variant is used.
					if((int)state == 0)
					{
						param.message		= LocaleControl.GetString(6063, LocaleType.Message, 0);
						param.topParam		= GetRankingReversalItemViewParam(ranking,		LeagueWeeklyControl.RankState.Down);
						param.bottomParam	= GetRankingReversalItemViewParam(myRanking,	state);
					}
					else
					{
						param.message		= LocaleControl.GetString(6063, LocaleType.Message, 1);
						param.topParam		= GetRankingReversalItemViewParam(myRanking,	state);
						param.bottomParam	= GetRankingReversalItemViewParam(ranking,		LeagueWeeklyControl.RankState.Up);
					}

					Popup.Open("Popup_League_Weekly_Reversal", param, (pop, btn) => { SetStateLeagueWeeklyReward();});
				});
			}
			else
			{
				SetStateLeagueWeeklyReward();
			}
		}

		/// <summary>
		/// Opens the weekly league reward presenter, whose close callback continues to the
		/// condition store.
		/// </summary>
		void SetStateLeagueWeeklyReward()
		{

			SetState((int)STATE.LeagueWeeklyReward);

			PresenterFactory.Open(PresenterFactory.Type.LeagueWeeklyReward, null, result =>
			{
				SetStateConditionStore();
			});

		}
		#endregion


		#region LeagueWeeklyRankingItem
		/// <summary>
		/// Rank is stored from zero, so 1 is added for display and the result is cast to short. A
		/// negative profile or nation code leaves that image path null.
		/// </summary>
		LeagueWeeklyReversalItemView.Param GetRankingReversalItemViewParam(LeagueWeeklyControl.WeeklyRanking ranking, LeagueWeeklyControl.RankState state)
		{
			return new LeagueWeeklyReversalItemView.Param()
			{
				ranking					= (short)(ranking.Rank + 1),
				nickname				= ranking.Name,
				isMe					= ranking.IsMe,
				isSetRankingImage		= true,
				score					= ranking.Score.ToCommaSeparatedStringI(3),
				profilePath 			= (ranking.ProfileCode < 0) ? (null) : (ProfileDataWrapper.GetData( ranking.ProfileCode ).IconImagePath),
				nationPath				= (ranking.NationCode < 0) ?	(null) : (NationDataWrapper.GetData( (short)ranking.NationCode).IconImagePath),
				cardParam				= ViewControl.GetCardSmallParam(ranking.User.FavoriteCard, false),
				state					= state
			};
		}
		#endregion
		#region ConditionStore
		/// <summary>
		/// Opens the condition store presenter; when it closes, the chain reaches its final state.
		/// </summary>
		void SetStateConditionStore()
		{
			SetState(STATE.ConditionStore);


			PresenterFactory.Open(PresenterFactory.Type.ConditionStore, null, result =>
			{
				SetStateCompete();
			});

		}
		#endregion


		#region Complete
		/// <summary>
		/// Final state of the chain: it removes the skip button and touch lock, which enables the
		/// back key and the score tabs, and calls SetSystemSetting on the sleep timeout wrapper.
		/// </summary>
		void SetStateCompete()
		{
			SetState((int)STATE.Complete);

			sceneView.HideSkipBtn();
			TopView.Instance.HideTouchLock();

			sceneView.ChangeRetryCountColor();

			SleepTimeoutWrapper.SetSystemSetting();
		}
		#endregion


		#region Leave
		/// <summary>
		/// Leave and NextScene run back to back: the loading indicator goes up and the target scene
		/// is opened.
		/// </summary>
		void SetStateLeave(SceneControl.SCENE_TYPE sceneType)
		{
			SetState((int)STATE.Leave);


			SetStateNextScene(sceneType);
		}
		#endregion


		#region Next Scene
		void SetStateNextScene(SceneControl.SCENE_TYPE sceneType)
		{
			SetState((int)STATE.NextScene);
			
			LoadingIndicator.Active();

			SetStateOpenScene(sceneType);
		}
		#endregion


		#region Ui Event
		/// <summary>
		/// Switching the score tab is ignored until the result chain reaches Complete.
		/// </summary>
		void OnHitScore()
		{
			if(GetStateComplete())
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

				ResultScoreView.ShowScore showScore = ResultScoreView.ShowScore.HitScore;
				sceneView.ScoreView.SetShowScore(showScore);
			}
		}

		void OnArtistScore()
		{
			if(GetStateComplete())
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

				ResultScoreView.ShowScore showScore = ResultScoreView.ShowScore.ArtistScore;
				sceneView.ScoreView.SetShowScore(showScore);
			}
		}

		bool GetStateComplete()
		{
			return State < (int)STATE.Complete ? false : true;
		}

		/// <summary>
		/// Set once skip is requested and read by every animation state task. Nothing in this class
		/// sets it back to false.
		/// </summary>
		bool isAnimationSkip;
		void OnAnimationSkip()
		{
            // A skip request is ignored while a loading indicator is showing, so server calls and
            // preloads are not cut short.
            if (LoadingIndicator.IsActive)
                return;  

            isAnimationSkip = true;

			sceneView.HideSkipBtn();
			TopView.Instance.HideTouchLock();
		}

		void OnExit()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			// Records this scene as the previous scene for the music select screen before leaving.
			SelectMusicScene.prevSceneId = SceneControl.SceneId;
			SetStateLeave(SceneControl.SCENE_TYPE.SelectMusic);
		}

		void OnLobby()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			SetStateLeave(SceneControl.SCENE_TYPE.Lobby);
		}

		/// <summary>
		/// A retry needs a nonzero headphone balance at least equal to this music's cost. It then
		/// fetches the player's top rank for the music, fades the music out, plays the ticket-spend
		/// effect and reloads the game. Without enough headphones, it offers the headphone tab of
		/// the store.
		/// </summary>
		void OnRetry()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			if( UserControl.Headphone != 0 && UserControl.Headphone >= MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, GameControl.SelectedDifficult) )
			{
				LoadingIndicator.Active();

				GameControl.GetRankTopNMe(GameControl.SelectedMusicCode, GameControl.SelectedDifficult, (result, rankingInfo) =>
				{
					LoadingIndicator.Complete();

					if (result == (int)ResponseCode.Success)
					{
						// Caches the first returned entry's score as the player's top score for
						// this music, or 0 if that entry is null. An empty list leaves the cached
						// score as it was.
						if (rankingInfo.rankingUserInfo.Length >= 1)
						{
							RankingUserInfo myInfo = rankingInfo.rankingUserInfo[0];

							if (myInfo != null)
							{
								MusicRankingControl.SetPlayMusicTopRank( GameControl.SelectedMusicCode, myInfo.score);
							}
							else
							{
								MusicRankingControl.SetPlayMusicTopRank( GameControl.SelectedMusicCode, 0 );
							}
						}
					
                        StopBgmWithFadeOut( 0.4f );

						// Balance left after paying for the retry. For example, 5 headphones with
						// a cost of 1 gives 4, which the ticket-spend effect displays.
						int playHeadphoneCnt = UserControl.Headphone - MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, GameControl.SelectedDifficult);

						// Touches stay locked during the ticket effect and the fade to black. They
						// are unlocked only just before the in-game loading scene opens.
						SceneControl.TouchLock(true);

						TopView.Instance.PlayConsumeTicket(playHeadphoneCnt, () =>
						{
							Fade.Out(Color.black, 0.5f, () =>
							{
								SceneControl.TouchLock(false);

								GameControl.PlayMode = GameControl.PLAYMODE_TYPE.Game;
								SetStateOpenScene(SceneControl.SCENE_TYPE.IngameLoading);
							}, 0);
						}, () =>
						{
							SoundFx.Play(AssetPathControl.SOUND_START_MUSICSELECT);
						});
					}
				});
			}
			else
			{
				ViewControl.OpenShortageHeadphonePopup(isOk =>
				{
					if (isOk)
					{
						StoreControl.SetStoreTabType(StoreScene.TYPE.Headphone);
						SetStateOpenScene(SceneControl.SCENE_TYPE.Store);
					}
				} );
			}
		}

		void OnStarSound(string star)
		{
			SoundFx.Play(AssetPathControl.SOUND_STAR_INGAME, 1.0f);
		}

		void OnStampSound(string stamp)
		{
			SoundFx.Play(AssetPathControl.SOUND_STAMP_INGAME);
		}
		#endregion


		// ------------------------------
		// Card score utility
		// ------------------------------
		ResultArtistScoreItemView.StaticParam GetCardScoreItemStaticData(CardScore cardScore, bool isBest)
		{
			ResultArtistScoreItemView.StaticParam param = new ResultArtistScoreItemView.StaticParam();
			
			if(cardScore != null)
			{
				param.cardParams	= GetSmallCardViewData(cardScore.CardItem, cardScore.ArtistData.Code);
				
				if (cardScore.ArtistData != null)
					param.artistName = cardScore.ArtistData.Name;

				param.isBest		= isBest;
			}

			return param;
		}

		/// <summary>
		/// With a card, it uses the card's images, grade, level and prism flag. Without one, it
		/// shows the artist's empty image with no sign or grade and level 0.
		/// </summary>
		CardSmallView.Param GetSmallCardViewData(Card cardItem, short atristCode)
		{
			CardSmallView.Param param = new CardSmallView.Param();

			if (cardItem != null)
			{
				param.photoPath		= cardItem.Data.SmallImagePath;
				param.signPath		= cardItem.SignImageSmallPath;
				param.gradePath		= ThemeTypeDataWrapper.GetData(cardItem.Data.ThemeTypeSmallCode).GetImagePath(cardItem.Grade);
				param.level			= cardItem.Level;
				param.isCover		= false;
				param.isPrism		= cardItem.IsPrism;
			}
			else
			{
				ArtistDataWrapper.Data	artistData	= ArtistDataWrapper.GetData(atristCode);
				
				param.photoPath		= artistData.EmptyImagePath;
				param.signPath		= null;
				param.gradePath		= null;
				param.level			= 0;
				param.isCover		= false;
				param.isPrism		= false;
			}

			return param;
		}

		ResultArtistScoreItemView.Param GetCardScoreItemDynamicData(CardScore cardScore, float bestScore, float progress, ResultArtistScoreItemView.Param shared = null)
		{
			// shared 가 넘어 오면 shared 를 반환하고,
			// shared 가 넘어 오지 않으면 새로 생성해서 반환.
			ResultArtistScoreItemView.Param param = shared != null ? shared : new ResultArtistScoreItemView.Param();

			if(cardScore != null)
			{
				// Below full progress the shown score is truncated, for example 1234 at 0.5 shows
				// 617; at progress 1 or more the exact final score is used.
				if(progress < 1.0f)
					param.score	= (int)(cardScore.Score * progress);
				else
					param.score = cardScore.Score;
			}

			return param;
		}
	}
}

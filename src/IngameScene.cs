/*
 * Runs one play session of the selected music: on open it sets up the device and input for play,
 * hooks numbered view events to state handlers, and starts loading the level. Clear events go
 * through WriteResultData, which fills GameControl's result object from the view's counters and
 * then moves to the Result scene. Leave, retry and music-select events go through FireLeave, which
 * fades out and waits before calling NextScene. NextScene restores UI input and opens the next
 * scene, or quits when not logged in. Settings changed in OnOpen (autorotation, the network
 * dispose flag, multitouch) are put back in OnClose, so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mina.Wrapper;
using Quaretra.Network.Model.Entity;
using Ext.Unity3D;

namespace Quaretra {
  public class IngameScene : Scene {
    /// <summary>
    /// Target scene for event 6, which sets the tutorial state and leaves straight to it without a
    /// fade.
    /// </summary>
    public static SceneControl.SCENE_TYPE DeprecatedInterface_AutoSyncPrevScene = SceneControl.SCENE_TYPE.Lobby;

    public enum STATE {
             Ingame,
        StageClear,
         ForceClear,
     ChallengeClear,
              Leave,
              Lobby,
              Retry,
        SelectMusic,
           GameOver,
      DeprecatedInterface_TutorialClear,
    }

    private IngameView MainView;

    public static SceneControl.SCENE_TYPE NoneNetworkNextScene;

    /// <summary>
    /// Static, so it outlives the scene: OnOpen sets it false only when missions are enabled and
    /// the user is logged in, a stage clear while it is false counts as a challenge clear, and
    /// WriteResultData sets it true again.
    /// </summary>
    public static bool IsDoneGiveUpChallenge;

    /// <summary>
    /// Guards LockAutoRotate so the saved autorotate flags below are captured once per lock and
    /// never overwritten by the locked values.
    /// </summary>
    private bool isLockAutorotate;
    private bool oldAutorotateToLandscapeLeft;
    private bool oldAutorotateToLandscapeRight;
    private bool oldAutorotateToPortrait;
    private bool oldAutorotateToPortraitUpsideDown;

    private bool oldDefaultInvisibleScene;

    /// <summary>
    /// Value of NetworkHandler.updateDisposeEnabled saved in OnOpen and written back in OnClose.
    /// </summary>
    private bool oldUpdateClientDispose;

    /// <summary>
    /// Set by SetStateRetry when the user lacks headphones; NextScene reads it after the lobby
    /// opens to decide whether to offer the shortage popup.
    /// </summary>
    private bool isShortageHeadphone;

    protected override void OnOpen() {
      MainView = (IngameView)MainViewComponent;
      MainView.SetLoadingDatas(IngameLoadingScene.Datas);
      // Only EASY, NORMAL and HARD are forwarded; any other value leaves the view's difficulty
      // untouched.
      switch(GameControl.SelectedDifficult) {
      case Difficult.EASY:
        MainView.SetDifficult(Difficult.EASY);
        break;
      case Difficult.NORMAL:
        MainView.SetDifficult(Difficult.NORMAL);
        break;
      case Difficult.HARD:
        MainView.SetDifficult(Difficult.HARD);
        break;
      }

      SleepTimeoutWrapper.SetNeverSleep();
      Ext.Unity3D.Cdn.WWWFile.StopTasks();
      BgmPlayer.StopAll();
      ScreenReducer.ResetResolution(GameControl.Quality);
      Input.multiTouchEnabled = true;
      UICamera.EnableProcessTouch = false;
      UICamera.EnableProcessOthers = false;
      LockAutoRotate(true);
      // Saved before being disabled so OnClose can restore whatever value was in effect before
      // this scene.
      oldUpdateClientDispose = Quaretra.Network.Client.NetworkHandler.updateDisposeEnabled;
      Quaretra.Network.Client.NetworkHandler.updateDisposeEnabled = false;

      // Ready Level
      MusicDataWrapper.Data musicData = GameControl.SelectedMusic;

      if (LoginControl.IsLogined) {
        Popup.Active = false;
      }

      if (IngameView.EnableMission && LoginControl.IsLogined) {
        Popup.Active = false;
        IsDoneGiveUpChallenge = false;
      }
      else {
        IsDoneGiveUpChallenge = true;
      }

      isShortageHeadphone = false;

      // Handlers keyed by event number on the view: 0 clears the stage, 1 leaves, 2 is game over,
      // 3 retries, 4 goes to music select, 5 flags the next tutorial step and 6 ends the tutorial.
      MainView.AddEvent(0, (int evt, GameObject go) => { SetStateStageClear();   });
         MainView.AddEvent(1, (int evt, GameObject go) => { SetStateLeave();        });
      // Game over re-enables rotation and popups before showing the popup with the headphone cost
      // of this music and difficulty, then counts the game-over condition and records the failure.
      MainView.AddEvent(2, (int evt, GameObject go) => {
        LockAutoRotate(false);

        int numHeadPhone = MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, GameControl.SelectedDifficult);

        Popup.Active = true;
        MainView.ShowGameOverPopup(numHeadPhone);

        StoreControl.ConditionIncrease(PrintSight.None, ActionType.GameOver);

        GameControl.StageFailed(GameControl.SelectedMusicCode, GameControl.SelectedDifficult);
      });
           MainView.AddEvent(3, (int evt, GameObject go) => { SetStateRetry();        });
      MainView.AddEvent(4, (int evt, GameObject go) => { SetStateSelectMusic();   });
      MainView.AddEvent(5, (int evt, GameObject go) => {
        IngameView.IsTutorialNext = true;
      });
      MainView.AddEvent(6, (int evt, GameObject go) => {
        SetState((int)STATE.DeprecatedInterface_TutorialClear);
        NextScene(DeprecatedInterface_AutoSyncPrevScene);
      });

      // Comes last so every handler above is registered before MainView.Load starts.
      SetStateIngame();
    }

    protected override void OnClose() {
      base.OnClose();

      Startup startup = Startup.Instance;
      // Multitouch is switched off only when a Startup instance still exists.
      if (startup) {
        Input.multiTouchEnabled = false;
      }
      LockAutoRotate(false);

      Quaretra.Network.Client.NetworkHandler.updateDisposeEnabled = oldUpdateClientDispose;

      Mina.MiniAudio.Reset();
      SceneControl.IsUpdateGC = true;
    }

    protected override void OnAppSuspend() {
      MainView.AppSuspend();
    }

    protected override void OnAppResume() {
      MainView.AppResume();
    }

    /// <summary>
    /// Fills the shared GameControl results from the view's counters and invokes callback at the
    /// end; the three flags are copied straight into the result. Assumes the view's member scores,
    /// ArtistDataWrapper.DisplayList and the album's Cards line up by index.
    /// </summary>
    private void WriteResultData(bool isCleared, bool isForceClear, bool isChallengeClear, Action callback) {
      IngameView view = MainView;
      MusicDataWrapper.Data musicData = GameControl.SelectedMusic;
      AlbumDataWrapper.Data albumData = musicData.Album;
      Album albumItem = InventoryControl.GetAlbum(musicData.AlbumCode);

      Record prevRecord = GameControl.GetRecord(musicData.Code);

      GameControl.Results result = GameControl.OpenResults();

      result.IsStageClear = isCleared;
      result.IsForceClear = isForceClear;
      result.IsChallengeMode = isChallengeClear;

      // JudgementCount is indexed 0 miss, 1 good, 2 perfect, 3 super perfect; played notes with
      // none of these become NoneCount.
      result.MissCount = view.JudgementCount[0];
      result.GoodCount = view.JudgementCount[1];
      result.PerfectCount = view.JudgementCount[2];
      result.SPerfectCount = view.JudgementCount[3];
      result.NoteCount = view.PlayNoteCount;
      result.NoneCount = view.PlayNoteCount - (result.MissCount + result.GoodCount + result.PerfectCount + result.SPerfectCount);
      result.MaxCombo = (int)view.ComboCountMax;
      result.LongExceptCount = view.LongExceptCount;
      for (int i = 0; i < view.SpecialNoteMax; ++i) {
        result.SpecialNoteCount.Add(view.SpecialNoteCount[i]);
      }

      int score;
      int totalScore;
      int mvpScore;
      view.Score.CalcIngameScore(out score, out totalScore, out mvpScore);

      // ========================================
      // 멤버 스코어 계산 시 집계 오차가 발생하지 않도록 반올림
      // ========================================

      double dErr = 0.0;
      int iMemberScore;

      // Rounds each member score while carrying the rounding remainder forward, so the integers
      // sum to the rounded total. Example: 10.4, 10.4, 10.2 give 10 (carry 0.4), 11 (carry -0.2),
      // 10, summing to 31 like the raw 31.0.
      List<int> memberScore = new List<int>(view.Score.MemberScores.Count);
      for (int i = 0; i < view.Score.MemberScores.Count; ++i) {
        iMemberScore = (int)(view.Score.MemberScores[i] + dErr + 0.5);
        dErr = view.Score.MemberScores[i] + dErr - iMemberScore;
        memberScore.Add(iMemberScore);
      }

      int numVariousCard = 0;
      result.IngameScore = totalScore;
      result.TotalScore = totalScore;
      // The same score, artist and card go into three lists; the third skips members whose album
      // slot has no card.
      for (int i = 0; i < memberScore.Count; ++i) {
        ArtistDataWrapper.Data artistData = ArtistDataWrapper.DisplayList[i];
        Card card = albumItem.Cards[i];

        result.CardScoresWithOrderIndex.Add(new CardScore(memberScore[i], artistData, card));
        result.CardScoresWithScore.Add(new CardScore(memberScore[i], artistData, card));

        if (card != null) {
          result.CardScoresWithExistsCard.Add(new CardScore(memberScore[i], artistData, card));
        }
      }

      // Display order: by artist index, ties broken by name.
      result.CardScoresWithOrderIndex.Sort((l, r) => {
        if (l.ArtistData.Index < r.ArtistData.Index) return -1;
        if (l.ArtistData.Index > r.ArtistData.Index) return 1;
        return l.ArtistData.Name.CompareTo(r.ArtistData.Name);
      });

      // Highest score first; on ties a member with a card beats one without, then higher grade,
      // then higher level, then name.
      result.CardScoresWithScore.Sort((l, r) => {
        if (l.Score > r.Score) return -1;
        if (l.Score < r.Score) return 1;

        if (l.CardItem != null && r.CardItem == null) return -1;
        if (l.CardItem == null && r.CardItem != null) return 1;

        if (l.CardItem != null && r.CardItem != null) {
          if (l.CardItem.Grade > r.CardItem.Grade) return -1;
          if (l.CardItem.Grade < r.CardItem.Grade) return 1;
          if (l.CardItem.Level > r.CardItem.Level) return -1;
          if (l.CardItem.Level < r.CardItem.Level) return 1;
        }
        return l.ArtistData.Name.CompareTo(r.ArtistData.Name);
      });

      // Same ordering without null checks, which works because this list only holds members that
      // have a card.
      result.CardScoresWithExistsCard.Sort((l, r) => {
        if (l.Score > r.Score) return -1;
        if (l.Score < r.Score) return 1;
        if (l.CardItem.Grade > r.CardItem.Grade) return -1;
        if (l.CardItem.Grade < r.CardItem.Grade) return 1;
        if (l.CardItem.Level > r.CardItem.Level) return -1;
        if (l.CardItem.Level < r.CardItem.Level) return 1;
        return l.ArtistData.Name.CompareTo(r.ArtistData.Name);
      });

      // The MVP card is the top entry of the card-holding list, or null when no member has a card.
      Card mvpCard = (0 < result.CardScoresWithExistsCard.Count ? result.CardScoresWithExistsCard[0].CardItem : null);
      result.LeaderCard = GameControl.CalcLeaderCard(result.TotalScore, mvpCard);

      // Picks whichever of super perfect, perfect and good has the largest count, ties going to
      // the better judgement. Example: 50 super perfect, 30 perfect, 60 good skips the first
      // branch (30 is not above 50) and, since 60 exceeds 50, uses the good score.
      float judgementScore = GameControl.JudgementScoreSuperPerfect;
      {
        if (result.PerfectCount > result.SPerfectCount) {
          if (result.GoodCount > result.PerfectCount) {
            judgementScore = GameControl.JudgementScoreGood;
          }
          else {
            judgementScore = GameControl.JudgementScorePerfect;
          }
        }
        else {
          if (result.GoodCount > result.SPerfectCount) {
            judgementScore = GameControl.JudgementScoreGood;
          }
        }
      }

      int rpBonusDifficult = (GameControl.SelectedDifficult == Difficult.HARD ? GameControl.RPBonusHard : GameControl.SelectedDifficult == Difficult.NORMAL ? GameControl.RPBonusNormal : GameControl.RPBonusEasy);
      // Base value x is total score over RPBonusRevision plus RPBonus plus the difficulty bonus
      // weighted by the judgement score. GameMoneyLevelBonus is ceil(x) and GameMoney is round(2x)
      // minus ceil(x); for x = 10.3 that gives 11 and 21 - 11 = 10.
      float nGameMoneyWithUserLevelBonus = ((float)result.TotalScore / (float)GameControl.RPBonusRevision + GameControl.RPBonus + (rpBonusDifficult * judgementScore));
      float nGameMoneyConteiner = nGameMoneyWithUserLevelBonus;
      int numGameMoneyByCeilResult = (int)Mathf.CeilToInt(nGameMoneyConteiner);
      int numGameMoneyByRoundResult = (int)Mathf.RoundToInt(nGameMoneyWithUserLevelBonus + nGameMoneyConteiner);
      int numGameMoneyPreview = numGameMoneyByRoundResult - numGameMoneyByCeilResult;
      result.GameMoney = numGameMoneyPreview;
      result.GameMoneyLevelBonus = numGameMoneyByCeilResult;

      if (!IsDoneGiveUpChallenge) {
        IsDoneGiveUpChallenge = true;
      }

      {
        ScoreGrade? easyGrade, normalGrade, hardGrade;
        easyGrade = normalGrade = hardGrade = null;

        {
          // Miss percentage of all notes: 5 misses out of 200 notes is 2.5, which earns three
          // stars if ThreeStarMaxMiss is at least 2.5. A force clear always gets one star.
          float failRate = (result.MissCount == 0 ? 0.0f : (float)result.MissCount / (float)(result.NoteCount) * 100.0f);
          if (isForceClear) {
            result.StarCount = 1;
          } else if (musicData.ThreeStarMaxMiss >= failRate) {
            result.StarCount = 3;
          } else if (musicData.TwoStarMaxMiss >= failRate) {
            result.StarCount = 2;
          } else if (musicData.OneStarMaxMiss >= failRate) {
            result.StarCount = 1;
          }

          ScoreGrade? nullableScoreGrade = GameControl.ToScoreGrade(result.StarCount, GameControl.SelectedDifficult);
          ScoreGrade convertedGrade = nullableScoreGrade.Value;

          // Only the grade for the played difficulty is set; the other two stay null when passed
          // to SetRecord_ForClient.
          if (GameControl.SelectedDifficult == Difficult.EASY) {
            easyGrade = convertedGrade;
          } else if (GameControl.SelectedDifficult == Difficult.NORMAL) {
            normalGrade = convertedGrade;
          } else if (GameControl.SelectedDifficult == Difficult.HARD) {
            hardGrade = convertedGrade;
          }
        }

        // Beat time stays 0 unless TimeControl is open.
        long beatTime = 0;
        if (TimeControl.IsOpened) {
          beatTime = TimeControl.RealTimeMs;
        }
        result.IsNewRecord = GameControl.SetRecord_ForClient(musicData.Code, result.TotalScore, beatTime,
                                                             easyGrade, normalGrade, hardGrade);
      }

      if (callback != null) {
        callback.Invoke();
      }
    }

    /// <summary>
    /// Locking saves the four autorotate flags and allows only the current landscape side; if the
    /// screen is not in a landscape orientation all four become false. Unlocking restores the saved
    /// flags, and a call with the current value returns early.
    /// </summary>
    private void LockAutoRotate(bool on) {
      if (on == isLockAutorotate) return;
      isLockAutorotate = on;
      if (on) {
        oldAutorotateToLandscapeLeft = Screen.autorotateToLandscapeLeft;
        oldAutorotateToLandscapeRight = Screen.autorotateToLandscapeRight;
        oldAutorotateToPortrait = Screen.autorotateToPortrait;
        oldAutorotateToPortraitUpsideDown = Screen.autorotateToPortraitUpsideDown;
        Screen.autorotateToLandscapeLeft = (Screen.orientation == ScreenOrientation.LandscapeLeft);
        Screen.autorotateToLandscapeRight = (Screen.orientation == ScreenOrientation.LandscapeRight);
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
      }
      else {
        Screen.autorotateToLandscapeLeft = oldAutorotateToLandscapeLeft;
        Screen.autorotateToLandscapeRight = oldAutorotateToLandscapeRight;
        Screen.autorotateToPortrait = oldAutorotateToPortrait;
        Screen.autorotateToPortraitUpsideDown = oldAutorotateToPortraitUpsideDown;
      }
    }

    // State
    private void SetStateIngame() {
      SetState((int)STATE.Ingame);
      MainView.Load();
    }

    private void SetStateStageClear() {
      SetState((int)STATE.StageClear);
      bool isChallengeClear = false;
      if (!IsDoneGiveUpChallenge) {
        isChallengeClear = true;
      }

      // A clear counts as a challenge clear while IsDoneGiveUpChallenge is still false;
      // WriteResultData then sets it true.
      WriteResultData(true, false, isChallengeClear, () => {
        NextScene(SceneControl.SCENE_TYPE.Result);
      });
    }

    private void SetStateForceClear() {
      SetState((int)STATE.ForceClear);
      WriteResultData(true, true, false, () => {
        NextScene(SceneControl.SCENE_TYPE.Result);
      });
    }

    private void SetStateChallengeClear() {
      SetState((int)STATE.ChallengeClear);
      WriteResultData(true, false, true, () => {
        NextScene(SceneControl.SCENE_TYPE.Result);
      });
    }

    /// <summary>
    /// Fades for 0.6 seconds, then waits one more second before returning to the lobby.
    /// </summary>
    private void SetStateLeave() {
      SetState((int)STATE.Leave);
      FireLeave(delegate() {
        Wait.Active(1.0f, true, delegate(Wait.Data _) {
          NextScene(SceneControl.SCENE_TYPE.Lobby);
        });
      }, 0.6f);
    }

    /// <summary>
    /// Retry needs enough headphones for this music and difficulty; if short, it returns to the
    /// lobby with isShortageHeadphone set, otherwise it reloads through IngameLoading.
    /// </summary>
    private void SetStateRetry() {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      SetState((int)STATE.Retry);

      {
        int numHeadPhone = MusicDataWrapper.GetPlayHeadphoneCount(GameControl.SelectedMusicCode, GameControl.SelectedDifficult);
        if (UserControl.Headphone < numHeadPhone) {
          // 부족. 로비로 보낸다(상점은 로비에서 연결)
          FireLeave(delegate () {
            isShortageHeadphone = true;
            NextScene(SceneControl.SCENE_TYPE.Lobby);
          }, 0.4f);
        }
        else {
          FireLeave(delegate () {
            NextScene(SceneControl.SCENE_TYPE.IngameLoading);
          }, 0.8f);
        }
      }
    }

    private void SetStateSelectMusic() {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      SetState((int)STATE.SelectMusic);
      FireLeave(delegate() {
        TrackingControl.Retention("Ingame_Next");
        NextScene(SceneControl.SCENE_TYPE.SelectMusic);
      }, 0.8f);
    }

    /// <summary>
    /// Starts a fade unless fadeOutTime is zero or less, blocks input with the view's wait
    /// collider, then polls in an effectively endless progress wait until the fade's completion
    /// callback has set isFadeOut; at that point it stops the wait and invokes callback.
    /// </summary>
    private void FireLeave(Action callback, float fadeOutTime) {
      bool isFadeOut = false;
      if (0.0f < fadeOutTime) {
        Fade.Out(Color.black, fadeOutTime, delegate () {
          isFadeOut = true;
        });
      }
      else {
        isFadeOut = true;
      }

      MainView.WaitCollider.gameObject.SetActive(true);
      Wait.ActiveWithProgress(999999.0f, false, delegate(Wait.Data data2) {
        if (isFadeOut) {
          Wait.Stop(data2);
          if (callback != null) {
            callback.Invoke();
          }
        }
      });
      
    }

    // Method
    private void NextScene(SceneControl.SCENE_TYPE scene) {
      // Multitouch is turned off and the view unloaded first in every case, including the quit
      // path.
      Input.multiTouchEnabled = false;
      MainView.Unload();

      // When not logged in the app quits instead of changing scene.
      if (LoginControl.IsLogined) {
        Popup.Active = true;
        UICamera.EnableProcessTouch = true;
        UICamera.EnableProcessOthers = true;
        if (scene == SceneControl.SCENE_TYPE.Lobby) {
          // The lobby opens only after its background is set up; once it is open, a pending
          // headphone shortage shows a popup whose OK goes to the store's headphone tab.
          ViewControl.SetupBackground(delegate () {
            SetStateOpenScene(scene, false, delegate () {
              if (isShortageHeadphone) {
                ViewControl.OpenShortageHeadphonePopup(delegate(bool isOk) {
                  if (isOk) {
                    // 상점이동
                    LoadingIndicator.Active();
                    StoreControl.SetStoreTabType(StoreScene.TYPE.Headphone);
                    SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
                  }
                });
              }
            }, null);
          });
        }
        else {
          // For other scenes the last callback clears the loading data and resets resolution with
          // -1.
          SetStateOpenScene(scene, false, null, delegate() {
            IngameLoadingScene.Datas.Clear();
            ScreenReducer.ResetResolution(-1);
          });
        }
      }
      else {
        SystemControl.Quit();
      }
    }
  }
}

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SEQ;
using Ext.Collection.AntiGC;
using Ext.Unity3D;
using Mina;

namespace Quaretra
{
	public partial class IngameView : com.quaretra.project.ngui.NGUIView
	{
		/// <summary>
        /// NGUI해상도 시스템에서 사용되었던 루트와 연관되어 남아있는 코드입니다.
        /// </summary>
		public UIRoot Root;
		public UIButton BtnPause;
		public UIButtonCode BtnPauseCode;
		public UIButtonCode BtnAutoCode;
		public UIButtonCode BtnResetCode;
		public UIButtonCode BtnClearCode;
		public UIPanel PopupPanel;
		public com.quaretra.project.ngui.UICache PopupPanelObj;
		public com.quaretra.project.ngui.UICache PopupPause;
		public com.quaretra.project.ngui.UICache PopupPauseContinue;
		public com.quaretra.project.ngui.UICache PopupGameOver;
        public IngameThemeBonus PopupThemeBonus;
		public UINumber HeadphoneNum;
		public BoxCollider WaitCollider;

		#region Constant
		public enum STATE {
			Waiting = 0,
			Idle,
			ReadyToStart,
			Intro,
			Running,
			Stopped,
			EndingRaveFinal,
			Ending,
		}

		public enum EVENT {
			Clear = 0,
			Leave,
			Gameover,
			Retry,
			SelectMusic,
			DeprecatedInterface_SendLeague,
			DeprecatedInterface_ClearTutorial,
		}

        public enum FEVER {
            LifeGauge = 0,
            Begin,
            Fever,      // 1레벨
            FeverEx,    // 2레벨
            FeverEx2,   // 3레벨
            FeverFinal, // 4레벨
            FeverMaxNum,
        }

		public enum SpecialNote {
			None = -1,
			RapMonster = 0,
			JungKook,
			Suga,
			Jimin,
			JHope,
			V,
			Jin,
			BTS,
			MaxNum,
		}
        #endregion

        #region Variable
        #region Flag
        public STATE State;
        [HideInInspector] public bool IsUsingThemeBonus;
		#endregion
		#region Audio Sfx
		public enum INGAME_SFX
		{
			RAVE1 = 0,
			RAVE2,
			RAVE3,
			RAVE4,
			RAVEFAIL,
			PAUSE,
			RESUMEBEEP,
			SELECT,
			CANCEL,
			GAMEOVER,
            GEMOBTAIN,
			MaxNum,
		}

		public int PlaySfx(INGAME_SFX sfx) {
			float volume = 0.7f;
			if(!SoundControl.isEffectSound) {
				volume = 0.0f;
			}
			return PreloadedIngameSfxs[(int)sfx].Play(volume, 0.5f, 0.0f, false);
		}
		#endregion
		#region Backup
		public FastArray<MiniAudio> PreloadedIngameSfxs; // 실사용객체 (MT에서 백업됨)
		[HideInInspector] public FastArray<Note> Notes; // 실사용객체 (LT에서 백업됨)
		[HideInInspector] public int PlayNoteCount;
        [HideInInspector] public int BeforePlayStartEventId;
		#endregion
		#region Sequence
        [HideInInspector] public SeqContext Context;
        [HideInInspector] public SeqSequencer Sequencer;
		#endregion
		#region Audio
        [HideInInspector] public MiniAudio Audio;
        [HideInInspector] public string AudioUri;
        [HideInInspector] public int AudioHandle;
        [HideInInspector] public bool IsAudioPlayStart;
        [HideInInspector] public float AudioStartSec;
        public float AudioSyncSec {
			get { return Sequencer.Sec - AudioStartSec; }
		}
		#endregion
		#region Song/Measure
        [HideInInspector] public SEQInfo SequenceInfo;
        [HideInInspector] public SEQTempo Tempo;
        [HideInInspector] public int ViewDuration;
        [HideInInspector] public float ComboDivision;
		#endregion
		#region Renderer
		public IngameRenderer Renderer;
		#endregion
		#region User Input
        public Rect TouchTrackArea;
        public BoxCollider2D[] TouchTrackRects4Key;
        public BoxCollider2D[] TouchTrackRects4KeySide;
        public BoxCollider2D[] TouchTrackRects7Key;
        public BoxCollider2D[] TouchTrackRects7KeySide;
        public BoxCollider2D[] TouchTrackRects13Key;
        public BoxCollider2D[] TouchTrackRects13KeySide;
        public float[] TouchTrackCenter13Positions;
        [HideInInspector] public BoxCollider2D[] TouchTrackRectsSelected;
        [HideInInspector] public BoxCollider2D[] TouchTrackRectsSideSelected;
        [HideInInspector] public Rect[] TouchTrackRects;
        [HideInInspector] public Rect[] TouchTrackSideRects;
        public class TrackInfo {
			public enum TRACK_STATE {
				None = -1,
				Idle = 0,
				UseBegan = 1,
				UseMoved = 2,
				Use = 3,
				Lost = 4,
				End = 5,
				UseOnetime = 6,
			}
			public TRACK_STATE State;
			public IngameTouch Touch;
			public TrackInfo() {
				State = TRACK_STATE.None;
				Touch = null;
			}
			public void Clear() {
				if(State != TRACK_STATE.None) {
					State = TRACK_STATE.Idle;
				}
				Touch = null;
			}
		}
		#endregion

		#region Feature
        public static bool EnableHud = true;            // 인게임 UI 활성화여부
        public static bool EnableMiss = true;           // 판정 및 콤보 UI 활성화여부
        public static bool EnableJudgement = true;      // 판정 정보만 활성화여부
        public static bool EnableCoolbomb = true;       // 쿨폭발
        public static bool EnableCoolbombLong = true;   // 롱노트 쿨폭발
        public static bool EnableNoteGuide = true;      // 노트가이드 (롱 제외)
        public static bool EnableCardData = true;       // 카드 사용여부
        public static bool EnableCardBonus = true;      // 카드보너스
        public static bool EnableCardAction = true;     // 카드연출
        public static bool EnableCardChange = true;     // 카드교체연출
        public static bool EnableTopScore = true;       // 탑 스코어
        public static bool EnableMission = true;        // 미션
        public static bool EnableRaveAndGauge = true;   // 레이브 및 게이지
        public static bool EnableRaveFx = true;         // 레이브연출
        public static bool EnableRaveParticle = true;   // 레이브파티클
		public static bool EnableThemeBonus = true;     // 테마보너스
		public static bool EnableAnalytics = true;      // 로컬 로깅
		public static bool EnableNetwork = true;        // 플레이 및 전역랭킹업로드
		#endregion

		#region Mode
		public enum MODE {
			Unknown = -1,
			_4K = 104,
			_7K = 107,
			_13K = 113,
		}

		public enum JUDGEMENT {
			None = -1,
			Miss = 0,
			Good,
			Perfect,
			SuperPerfect,
			MaxNum,
		}

		public const int TRACK_MAX_NUM = 13;
		#endregion
		#region Play Mode
        [HideInInspector] public MODE Mode;
		#endregion
		#region Variation
		public Transform TrackTransform;
		public bool IsToolVer;
		public bool IsAutoPlay; // 자동 플레이 모드
		public static bool IsCustomMode; // 커스텀 모드
		public static bool IsTutorialPlay; // 튜토리얼 모드
		public static bool IsSyncMode; // 싱크 모드
		public static bool IsLogin; // 로그인 유무
		public static bool IsInvincible; // 무적 모드
		[HideInInspector] public bool IsTestMode;
		public Difficult TestKey;
		#endregion
		#region Card
        [HideInInspector] public FastArray<IngameCard> Cards;
		[HideInInspector] public bool CardAnimation;
		[HideInInspector] public int CardIndexer;
		[HideInInspector] public int CardIndexerPrev;
		public const float RATE_JUDGEMENT_GOOD = 0.00001f;
		public const float RATE_JUDGEMENT_PERFECT = 0.5f;
		public static readonly float[] RATE_JUDGEMENTS = new float[] {
			RATE_JUDGEMENT_GOOD,
			RATE_JUDGEMENT_PERFECT,
		};
		public const float RATE_JUDGEMENT_SPERFECT_X_POS_DISTANCE = 31.800001f;
		public const float SEC_JUDGEMENT_FRONT_DEFAULT = 0.3f;
		public const float SEC_JUDGEMENT_FRONT_LONG_DEFAULT = 0.2f;
		public const float SEC_JUDGEMENT_FRONT_LONGEND_DEFAULT = 0.3f;
		public const float SEC_JUDGEMENT_REAR_DEFAULT = 0.3f;
		public const float SEC_JUDGEMENT_REAR_LONG_DEFAULT = 0.2f;
		public const float SEC_JUDGEMENT_REAR_LONGEND_DEFAULT = 0.3f;
		public static float SEC_JUDGEMENT_FRONT = SEC_JUDGEMENT_FRONT_DEFAULT;
		public static float SEC_JUDGEMENT_REAR = SEC_JUDGEMENT_REAR_DEFAULT;
		public static float SEC_JUDGEMENT_FRONT_LONG = SEC_JUDGEMENT_FRONT_LONG_DEFAULT;
		public static float SEC_JUDGEMENT_REAR_LONG = SEC_JUDGEMENT_REAR_LONG_DEFAULT;
		public static float SEC_JUDGEMENT_FRONT_LONGEND = SEC_JUDGEMENT_FRONT_LONGEND_DEFAULT;
		public static float SEC_JUDGEMENT_REAR_LONGEND = SEC_JUDGEMENT_REAR_LONGEND_DEFAULT;
		public int TestCardPoint = 50;
		public bool TestCardSytemValue;
		public static int CurrentCardTier;
        public static int CurrentCardPointValue;
		#endregion

        #region Ingame Var
		public int[] JudgementCount;
        [HideInInspector] public int[] SpecialNoteCount;
		public int LongExceptCount;
        public static float[] JudgementScoreRate = new float[4];
        public float Speed = 1.0f;
        public static int BaseFeverNoteCount = 100;
        public static float[] JudgementLifeRate = new float[4];
        public float LifeGauge = GameControl.LifeGaugeMax; // 라이프게이지 총량, 시작양, 노래곡선에 영향을 미치지 않으므로 UI에게 게이지총량을 전달하지 않음
        public float LifeGaugeMissPenalty = GameControl.LifeGaugeEasyPenalty;
        public float LifeGaugeRecover = GameControl.LifeGaugeEasyRecover;
        public float LifeGaugeCardPenalty = GameControl.LifeGaugeEasyCardPenalty;
        public float LifeGaugeCardRecover = GameControl.LifeGaugeEasyCardRecover;
        public int SpecialNoteMax = GameControl.SpecialNoteMax;
        public int TestLifeGaugePoint = 100;
        public static float CurrentLifeGauge; // In Ingame Only
        public static float CurrentLifeGaugeNormalized; // In Ingame Only
        public static int CurrentLifeGaugeCardPoint;
        public IngameLoadingDatas LoadingDatas;
        public Difficult Difficult;
        public float TestPlayTime;
		#endregion

#if UNITY_EDITOR
		public static IngameView Instance;
#else
		public static IngameView Instance;
#endif

        #region FEVER State
        public static FEVER CurrentFeverState { get; private set; }
        public static int CurrentFeverIndex { get { return (int)CurrentFeverState; } }
        public static float CurrentFeverGauge { get; private set; }
        public static float CurrentFeverGaugeNormalized { get; private set; }
        public static int CurrentFeverCount { get; private set; }
        public static double CurrentRaveBonusRate { get; private set; }
        public FeverTableData FeverTable { get; private set; }
        public static bool IsGameOverReachability { get { return (EnableNetwork) ? (false == IsTutorialPlay && false == IsSyncMode && false == IsInvincible) : true; } }
        public static bool IsLifeMax { get { return 1.0f == (CurrentLifeGaugeNormalized); } }
        public static float CurrentGaugeNormalized { get { return (IsLifeMax) ? (CurrentFeverGaugeNormalized) : (CurrentLifeGaugeNormalized); } }
        private void CalcLifeAndFeverState(JUDGEMENT judge)
        {
            if (judge == JUDGEMENT.Miss)
            {
                // 라이프 감소
                float cardVar = this.LifeGaugeMissPenalty * (CurrentLifeGaugeCardPoint * this.LifeGaugeCardPenalty) * 0.1f;
                float penalty = Mathf.Max(1.0f, this.LifeGaugeMissPenalty + cardVar);
                CurrentLifeGauge -= penalty;
                CurrentLifeGauge = Mathf.Max(0, CurrentLifeGauge);
                CurrentLifeGaugeNormalized = CurrentLifeGauge / GameControl.LifeGaugeMax;

                // 레이브 감소
                if (FEVER.LifeGauge != CurrentFeverState)
                {
                    if(FEVER.Begin < CurrentFeverState)
                    { // 레이브 미스 사운드
                        this.PlaySfx(INGAME_SFX.RAVEFAIL);

                        // 레이브게이지 중단 효과
                        int currentBonus = this.Score.ApplyRaveBonus();
                        this.Renderer.RenderTopView(this.Score.CurrentScore);
                        this.Renderer.PlayRaveComplete(currentBonus);
                    }

                    // 레이브게이지 초기화(0) 후 라이프마크로 되돌림.
                    SetLifeGaugeState();
                }

                // 게임오버
                if (IsGameOverReachability && IsLogin && (0 == CurrentLifeGauge))
                {
                    OnGameOver();
                }
            }
            else if (judge != JUDGEMENT.None)
            {
                if (FEVER.LifeGauge != CurrentFeverState)
                {
                    // 판정단위 획득 게이지
                    if (judge == JUDGEMENT.Perfect || judge == JUDGEMENT.SuperPerfect)
                    {
                        CurrentFeverGauge += JudgementScoreRate[(int)judge];
                    }

                    // 판정단위로 - 
                    CurrentFeverCount -= 1;

                    // 레벨업
                    if (CurrentFeverGauge >= this.FeverTable.FeverLevelPoint[CurrentFeverIndex])
                    {
                        FEVER next = (FEVER)((int)CurrentFeverState + 1);
                        if (FEVER.FeverMaxNum <= next) { next = FEVER.FeverFinal; }
                        SetFeverState(next, true);
                    }
                    // 레이브 유지 실패로 레벨다운
                    else if(0 >= CurrentFeverCount)
                    {
                        FEVER previous = (FEVER)((int)CurrentFeverState - 1);
                        if (FEVER.Begin > previous) { previous = FEVER.Begin; }
                        SetFeverState(previous, true);
                    }
                    else
                    {
                        UpdateFeverGaugeNormalized();
                    }
                }
                else
                {
                    // 라이프게이지 회복(롱노트 시작점 등의 회복이 0인 경우는 회복이 없음)
                    float lifeJudgementRate = JudgementLifeRate[(int)judge];
                    if(0 != lifeJudgementRate)
                    {
                        float cardVar = this.LifeGaugeRecover * (CurrentLifeGaugeCardPoint * this.LifeGaugeCardRecover) * 0.5f;
                        float recover = this.LifeGaugeRecover + cardVar;
                        CurrentLifeGauge += (lifeJudgementRate * recover);
                        CurrentLifeGauge = Mathf.Min(this.LifeGauge, CurrentLifeGauge);
                        CurrentLifeGaugeNormalized = CurrentLifeGauge / GameControl.LifeGaugeMax;
                    }

                    // 100% -> 레이브 Fever 진입
                    if (IsLifeMax)
                    {
                        SetFeverState(FEVER.Begin, true);
                    }
                    else if (FEVER.LifeGauge != CurrentFeverState)
                    {
                        SetLifeGaugeState();
                    }
                }
            }
        }
        public void SetFeverState(FEVER fever, bool usingSfx)
        {
            // 레이브 상태 업 시 효과음
            if (usingSfx && FEVER.Begin < fever && CurrentFeverState < fever)
            {
                if (FEVER.Fever == fever)
                {
                    this.PlaySfx(INGAME_SFX.RAVE1);
                }
                else if (FEVER.FeverEx == fever)
                {
                    this.PlaySfx(INGAME_SFX.RAVE2);
                }
                else if (FEVER.FeverEx2 == fever)
                {
                    this.PlaySfx(INGAME_SFX.RAVE3);
                }
                else
                {
                    this.PlaySfx(INGAME_SFX.RAVE4);
                }
            }

            if (FEVER.LifeGauge == fever)
            {
                SetLifeGaugeState();
            }
            else
            {
                CurrentFeverState = fever;
                CurrentFeverGauge = 0;
                CurrentFeverCount = this.FeverTable.FeverCount;
                CurrentRaveBonusRate = this.FeverTable.FeverLevelBonus[CurrentFeverIndex];
                CurrentFeverGaugeNormalized = 0;
            }
        }
        private void UpdateFeverGaugeNormalized()
        {
            if (FEVER.LifeGauge == CurrentFeverState)
            {
                return;
            }
            CurrentFeverGaugeNormalized = CurrentFeverGauge / this.FeverTable.FeverLevelPoint[CurrentFeverIndex];
        }
        private void SetLifeGaugeState()
        {
            CurrentFeverState = ((IsLifeMax) ? (FEVER.Begin) : (FEVER.LifeGauge));
            CurrentFeverGauge = 0;
            CurrentFeverCount = this.FeverTable.FeverCount;
            CurrentRaveBonusRate = this.FeverTable.FeverLevelBonus[0]; // 1.0
            CurrentFeverGaugeNormalized = 0;
        }
        #endregion


		public void SetLoadingDatas(IngameLoadingDatas datas) {
			this.LoadingDatas = datas;
		}

		public void SetDifficult(Difficult difficult) {
			this.Difficult = difficult;
		}

		public void Load() {
			if(IsToolVer) {
				IsAutoPlay = true;
                
                if (!IsLogin)
                {
                    this.Renderer.BG.gameObject.SetActive(false);
                }
			}

			LoadSpecialArtist();
			LoadCard();
			LoadSfxs(false);
			LoadSequencer();

			if(!IsSyncMode) {
				LoadSpecialNoteAnim();
			}

			LoadLastSetup();
		}

        #region Special Artist
        private void LoadSpecialArtist()
        {
            if (IngameLoadingDatas.IsSucceed(this.LoadingDatas))
            {
                this.Renderer.LoadArtistSprites_FromLoadedData(this.LoadingDatas.LoadedArtistAtlasSprites);
            }
            else {
                this.Renderer.LoadArtistSprites(this.LoadingDatas.LoadedArtistAtlasSprites.Count);
            }
        }
        #endregion

		#region Card
		[HideInInspector] public FastValueArray<int> CardRandomList;
        private void LoadCard() {
			if(IngameLoadingDatas.IsSucceed(this.LoadingDatas)) {
				CardRandomList = this.LoadingDatas.LoadedCardRandomList;
                Renderer.LoadCardSprites_FromLoadedData(this.LoadingDatas.LoadedCardAtlasSprites);
                Renderer.LoadTierSprites_FromLoadedData(this.LoadingDatas.LoadedTierAtlasSprites);
                Renderer.LoadSignSprites_FromLoadedData(this.LoadingDatas.LoadedSignAtlasSprites);
            }
			else {
	            CardRandomList = new FastValueArray<int>(64);
	            int randomCount = UnityEngine.Random.Range(3,7);
	            for(int i = 0; i < randomCount; ++i) {
		            CardRandomList.Add(i);
	            }
	            CardRandomList.Sort((l, r) => {
                    return UnityEngine.Random.Range(-1,2);
	            });
				Renderer.LoadCardSprites(CardRandomList.Count);
				Renderer.LoadTierSprites(CardRandomList.Count);
                Renderer.LoadSignSprites(CardRandomList.Count);
			}

			if(IsLogin && EnableCardData) {
				Cards = this.LoadingDatas.LoadedCardList;
			}
			else {
				Cards = new FastArray<IngameCard>(CardRandomList.Count);
				Cards.Resize(CardRandomList.Count);
			}
		}

		public int CardFrontIndex {
			get { return CardRandomList[CardIndexer % CardRandomList.Count]; }
		}

		public int CardRearIndex {
			get { return CardRandomList[(CardIndexer + 1) % CardRandomList.Count]; }
		}

		public int CardTempIndex {
			get { return CardRandomList[(CardIndexer + 2) % CardRandomList.Count]; }
		}

		public class IngameCard {
			public int Grade;
			public int Level;
            public int Score;
            public int Energy;
			public bool IsPrism;
            public bool IsSign;
            public bool IsRaveBonusEffect;
		}

		private void UpdateCard(bool isPlaying, float measure, float sec) {
			if(!EnableCardAction || !EnableCardChange) {
				return;
			}
			if(Cards != null) {
				if(CardAnimation && Renderer.IsPlayCardChangeEnd()) {
					CardAnimation = false;
					ResetCardImage();
				}
				if(isPlaying) {
					CardIndexer = (int)(measure / 4.0f);
					if(CardIndexerPrev != CardIndexer) {
						CardIndexerPrev = CardIndexer;
						CardAnimation = true;
						SetCardInfo();
						Renderer.PlayCardChange();
					}
				}
			}
		}

		private void ResetCardImage() {
			int frontIndex = CardFrontIndex;
			int rearIndex = CardRearIndex;
			int tempIndex = CardTempIndex;
			IngameCard front = Cards[frontIndex];
			IngameCard rear = Cards[rearIndex];
			IngameCard temp = Cards[tempIndex];
			Renderer.StopCardChange();
			Renderer.CardFront.Refresh(Renderer, frontIndex,
				front != null ? front.Grade : -1,
				front != null && front.IsPrism,
				front != null && front.IsSign,
				front != null ? front.Level : -1);
			Renderer.CardRear.Refresh(Renderer, rearIndex,
				rear != null ? rear.Grade : -1,
				rear != null && rear.IsPrism,
				rear != null && rear.IsSign,
				rear != null ? rear.Level : -1);
			Renderer.CardTemp.Refresh(Renderer, tempIndex,
				temp != null ? temp.Grade : -1,
				temp != null && temp.IsPrism,
				temp != null && temp.IsSign,
				temp != null ? temp.Level : -1);
		}

		private void SetCardInfo() {
			IngameCard card = Cards[CardFrontIndex];
			int tier = (card != null) ? card.Grade : -1;
			CurrentCardTier = tier;
			Score.NextCard(CardFrontIndex);
			if(card != null) {
				CurrentCardPointValue = card.Score;
				CurrentLifeGaugeCardPoint = card.Energy;
			}
			else {
				CurrentCardPointValue = 0;
				CurrentLifeGaugeCardPoint = 0;
			}
			if(EnableCardAction) {
				Renderer.SetCardTierColor(tier);
			}
			if(EnableTopScore) {
				Renderer.RenderTopView(Score.CurrentScore);
			}
		}
		#endregion

		#region Load
		private void LoadSfxs(bool isReload) {
			if(isReload || !IngameLoadingDatas.IsSucceed(this.LoadingDatas)) {
				string[] sfxFiles = new string[] {
					AssetPathControl.SOUND_RAVE_1_INGAME,
					AssetPathControl.SOUND_RAVE_2_INGAME,
					AssetPathControl.SOUND_RAVE_3_INGAME,
					AssetPathControl.SOUND_RAVE_4_INGAME,
					AssetPathControl.SOUND_MISS_INGAME,
					AssetPathControl.SOUND_PAUSE,
					AssetPathControl.SOUND_RESUME_BEEP,
					AssetPathControl.SOUND_BUTTON_NORMAL,
					AssetPathControl.SOUND_BUTTON_CANCEL,
					AssetPathControl.SOUND_GAMEOVER_INGAME,
				};
				PreloadedIngameSfxs = new FastArray<MiniAudio>((int)INGAME_SFX.MaxNum);
				for(int i = 0; i < sfxFiles.Length; ++i) {
					string uri = Ext.String.MakeFileUri.Rebuild(AssetPathControl.PATH_FOLDER_BUILTIN_SOUNDFX + sfxFiles[i]);
					PreloadedIngameSfxs.Add(MiniAudio.OpenOneshot(uri, false));
				}
			}
			else {
				PreloadedIngameSfxs = this.LoadingDatas.LoadedIngameSfxs;
			}
		}

		private void LoadSequencer() {
			if(IngameLoadingDatas.IsSucceed(this.LoadingDatas)) {
				this.Renderer.BG.mainTexture = this.LoadingDatas.LoadedBG;
				this.Renderer.BG.isChanged = true;
				Audio = this.LoadingDatas.LoadedAudio;
				Context = this.LoadingDatas.LoadedContext;
				Sequencer = this.LoadingDatas.LoadedSequencer;
				LoadTrackInfo(0);
				Notes = this.LoadingDatas.LoadedNotes;
				BottomNotes = this.LoadingDatas.LoadedBottomNotes;
				LongNotes = this.LoadingDatas.LoadedLongNotes;
				SingleNotes = this.LoadingDatas.LoadedSingleNotes;
				PlayNoteCount = this.LoadingDatas.LoadedPlayNoteCount;
				SequenceInfo = this.LoadingDatas.LoadedSequenceInfo;
				Tempo = this.LoadingDatas.LoadedTempo;
				Speed = this.LoadingDatas.LoadedSpeed;
				Score = this.LoadingDatas.LoadedScore;
				FeverTable = this.LoadingDatas.LoadedFeverTable;
			}
			else {
				LoadSequencer_Test();
			}
		}

		private void LoadSpecialNoteAnim() {
			if(this.LoadingDatas.LoadedGemData == null) {
				return;
			}
			const string prefix = "s";
			StringBuilder builder = null;
			string[] names = new string[12];
			IngameLoadingGemData.Item[] items = this.LoadingDatas.LoadedGemData.Items;
			for(int i = 0; i < items.Length; ++i) {
				IngameLoadingGemData.Item item = items[i];
				if(!item.isActive) {
					continue;
				}
				if(builder == null) {
					builder = new StringBuilder(prefix, 16);
				}
				builder.Length = prefix.Length;
				builder.Append(item.slot + 1);
				int slotLength = builder.Length;
				int[] animation = item.animation;
				bool hasAnimation = (animation != null && names.Length <= animation.Length);
				for(int j = 0; j < names.Length; ++j) {
					builder.Append(hasAnimation ? animation[j] + 1 : 1);
					names[j] = builder.ToString();
					builder.Length = slotLength;
				}
				Renderer.SetupSpecialNoteAnimations(item.slot,
					names[0], names[1], names[2], names[3], names[4], names[5],
					names[6], names[7], names[8], names[9], names[10], names[11]);
			}
			Renderer.ApplySpecialNoteAnimations();
		}

		private void LoadTestUnity(out string patternUri, out string audioUri) {
			SetDifficult(TestKey);
			string testFolder = Application.streamingAssetsPath + "/test/";
			string testName = "music_ek_ove";
			audioUri = testFolder + testName + ".a.bytes";
			switch(this.Difficult) {
			case Difficult.NORMAL:
				patternUri = testFolder + testName + "_7.seq";
				break;
			case Difficult.HARD:
				patternUri = testFolder + testName + "_13.seq";
				break;
			default:
				patternUri = testFolder + testName + "_4.seq";
				break;
			}
		}

		private bool LoadFromTool(out string patternUri, out int startTick) {
			string[] args = System.Environment.GetCommandLineArgs();
			if(3 == args.Length) {
				patternUri = args[1];
				startTick = int.Parse(args[2]);
				Screen.SetResolution(1136, 640, false);
				return true;
			}
			patternUri = null;
			startTick = 0;
			return false;
		}

		public bool IsLoadFromTool { get; private set; }

		private void LoadLastSetup() {
			float viewSec = (this.Difficult == Difficult.HARD) ? 3.5f : ((this.Difficult == Difficult.NORMAL) ? 4.25f : 5.0f);
			ViewDuration = (int)(Tempo.tickPerSec * viewSec / Speed);
			ComboDivision = (float)(Tempo.secPerBeat / 6.0);
			IsLoaded = true;

			switch(this.Difficult) {
			case Difficult.EASY:
				LifeGaugeMissPenalty = GameControl.LifeGaugeEasyPenalty;
				LifeGaugeRecover = GameControl.LifeGaugeEasyRecover;
				LifeGaugeCardPenalty = GameControl.LifeGaugeEasyCardPenalty;
				LifeGaugeCardRecover = GameControl.LifeGaugeEasyCardRecover;
				break;
			case Difficult.NORMAL:
				LifeGaugeMissPenalty = GameControl.LifeGaugeNormalPenalty;
				LifeGaugeRecover = GameControl.LifeGaugeNormalRecover;
				LifeGaugeCardPenalty = GameControl.LifeGaugeNormalCardPenalty;
				LifeGaugeCardRecover = GameControl.LifeGaugeNormalCardRecover;
				break;
			case Difficult.HARD:
				LifeGaugeMissPenalty = GameControl.LifeGaugeHardPenalty;
				LifeGaugeRecover = GameControl.LifeGaugeHardRecover;
				LifeGaugeCardPenalty = GameControl.LifeGaugeHardCardPenalty;
				LifeGaugeCardRecover = GameControl.LifeGaugeHardCardRecover;
				break;
			}
			SetLifeGaugeState();

			if(EnableTopScore && EnableMission && IsLogin) {
				int missionValue = this.LoadingDatas.LoadedMissionValue;
				Renderer.SetTopMission((0 < missionValue) ? (uint)missionValue : 0u);
			}
			else {
				Renderer.SetTopMission(0u);
			}

			Reset();
		}
		#endregion

		#region Rate
        public float GetRate(float sec, float noteSec, float frontSec, float rearSec)
        { // 0.0~1.0f
            if (sec < noteSec)
            { // 노트이전구간
                return 1.0f - (noteSec - sec) / frontSec;
            }
            else
            { // 노트이후구간
                return 1.0f - (sec - noteSec) / rearSec;
            }
        }
        public float GetRate(float sec, float noteSec)
        {
            return GetRate(sec, noteSec, SEC_JUDGEMENT_FRONT, SEC_JUDGEMENT_REAR);
        }
        public float GetRateLong(float sec, float noteSec)
        {
            return GetRate(sec, noteSec, SEC_JUDGEMENT_FRONT_LONG, SEC_JUDGEMENT_REAR_LONG);
        }
        public float GetRateLongEnd(float sec, float noteSec)
        {
            return GetRate(sec, noteSec, SEC_JUDGEMENT_FRONT_LONGEND, SEC_JUDGEMENT_REAR_LONGEND);
        }

        public JUDGEMENT CheckJudgementByTiming(float rate)
        {
            JUDGEMENT judge = JUDGEMENT.None;
            for (int i = RATE_JUDGEMENTS.Length - 1; i >= 0; i--)
            {
                if (RATE_JUDGEMENTS[i] <= rate)
                {
                    judge = (JUDGEMENT)(i + 1); // JUDGEMENT.Good ~ JUDGEMENT.Perfect
                    break;
                }
            }
            return judge;
        }

        public bool CheckJudgementByPosition(int channelId, TrackInfo trackInfo)
        {
            if (null != trackInfo.Touch)
            {
                float noteX = trackInfo.Touch.Pos.x;
                float trackX = this.TouchTrackCenter13Positions[channelId];
                float distance = Mathf.Abs(trackX - noteX);
                return (RATE_JUDGEMENT_SPERFECT_X_POS_DISTANCE > distance);
            }
            return false;
        }
        #endregion

        #region Ingame Var
		#region Score Object
		public ScoreData Score { get; private set; }
		#endregion
		#region Combo Count
		public uint ComboCount { get; private set; }
		public uint ComboCountMax { get; private set; }
		#endregion
        #endregion

		#region Play Control
		public static float DefaultNoteSyncSec {
			get { return 0.080f; }
		}
		public static float NoteSyncSec {
			get {
				return DefaultNoteSyncSec + GameControl.NoteSync * 0.04f;
			}
		}
		public static float DefaultCalibrationSec {
			get { return 0.100f; }
		}
		public static float CalibrationSec {
			get { return DefaultCalibrationSec + GameControl.Calibration; }
		}

		public void ResyncNotes() {
			float noteSyncSec = NoteSyncSec;
			float calibrationSec = CalibrationSec;
			for(int i = 0,n = Notes.Count; i < n; ++i) {
                Notes[i].Resync(Context, noteSyncSec, calibrationSec);
			}
		}

		private void Play(float sec) {
			if(Sequencer == null) { return; }

			if(0.0f < sec) {
				secPrev = Sequencer.Sec = sec;
				Sequencer.Update();
				tickPrev = Sequencer.Tick;
				tickRealPrev = (float)Sequencer.TickReal;
				tickRoundPrev = (int)(tickRealPrev + 0.5);
				beat01Prev = Sequencer.Beat01;
				measure01Prev = Sequencer.Measure01;
				measurePrev = Sequencer.Measure;
				UpdateViewNotes(tickPrev,tickRealPrev,tickRoundPrev,secPrev,0.0f,beat01Prev,true);
            }
			else {
				tickPrev = 0;
				tickRealPrev = 0.0f;
				tickRoundPrev = 0;
				secPrev = 0.0f;
				beat01Prev = 0.0f;
				measure01Prev = 0.0f;
				measurePrev = 0.0f;
			}

			Sequencer.Play();
		}

		public bool IsPaused { get; private set; }

		private void Pause() {
			if(Sequencer == null) { return; }

			Sequencer.Pause();
			if(-1 != AudioHandle) {
				int audioState = MiniAudio.GetState(AudioHandle);
				if(MiniAudio.AUDIO_STATE.PLAY == audioState ||
					MiniAudio.AUDIO_STATE.ST_PLAY == audioState ||
					MiniAudio.AUDIO_STATE.LOOP_PLAY == audioState) {
					MiniAudio.Pause(AudioHandle);
					float audioSec = AudioSyncSec;
					MiniAudio.SetSecTime(AudioHandle,audioSec);
				}
			}
			IsPaused = true;
		}

		public void Resume() {
			if(Sequencer == null) { return; }

			Sequencer.Play();
			if(-1 != AudioHandle) {
				float audioSec = AudioSyncSec;
				if(audioSec < Audio.Info.secTimeLength) {
					int audioResumeState = MiniAudio.GetState(AudioHandle);
					if(MiniAudio.AUDIO_STATE.PAUSE == audioResumeState) {
						MiniAudio.SetSecTime(AudioHandle,audioSec);
						MiniAudio.Resume(AudioHandle);
					}
				}
			}
			IsPaused = false;
			System.GC.Collect();
		}

		public void Stop() {
			if(Sequencer == null) { return; }

			State = STATE.Stopped;
			if(-1 != AudioHandle) {
				MiniAudio.Stop(AudioHandle);
				AudioHandle = -1;
			}
			IsAudioPlayStart = false;
			Sequencer.Stop();
		}

		public void Reset() {
			if(Sequencer == null) { return; }
			for(int i = 0,n = SequenceInfo.eventCount; i < n; ++i) {
				Notes[i].Clear();
			}
			for(int i = 0,n = (int)JUDGEMENT.MaxNum; i < n; ++i) {
				JudgementCount[i] = 0;
			}
            for (int i = 0; i < SpecialNoteMax; ++i)
            {
                SpecialNoteCount[i] = 0;
            }
			LongExceptCount = 0;
			BottomNotes.Clear();
			LongNotes.Clear();
			Sequencer.Tick = 0;
            BeforePlayStartEventId = 0;
			#region Gauge
            CurrentLifeGauge = GameControl.LifeGaugeMax;
            CurrentLifeGaugeNormalized = 1.0f;
            if (this.TestCardSytemValue)
            {
                CurrentLifeGaugeCardPoint = this.TestLifeGaugePoint;
                CurrentCardPointValue = this.TestCardPoint;
            }
            else
            {
                CurrentLifeGaugeCardPoint = 0;
                CurrentCardPointValue = 0;
            }
            SetLifeGaugeState();
			#endregion
			#region Score
			Score.Reset();
			#endregion
			#region Combo
			ComboCount = ComboCountMax = 0;
			#endregion
			LongL = LongR = null;
			Renderer.Clear();
			#region Card
			Renderer.RenderTopView(this.Score.CurrentScore);
			CardAnimation = false;
			CardIndexer = CardIndexerPrev = 0;
			if(Cards != null) {
				ResetCardImage();
				SetCardInfo();
			}
			#endregion
			#region Theme Bonus
			if(EnableThemeBonus && !IsCustomMode && this.PopupThemeBonus.IsFirst) {
				IsUsingThemeBonus = true;
				if(IsUsingThemeBonus) {
                    this.PopupThemeBonus.Open(LoadingDatas.LoadedRaveBonus);
				}
			}
			else {
				IsUsingThemeBonus = false;
                this.PopupThemeBonus.Close();
			}
			#endregion
		}
		#endregion

		#region User Input
		public FixedPool<IngameTouch> Touches{ get; private set; }
		public FixedPool<IngameTouch> MakeIngameTouches {
			get {
				int touchCnt = Input.touchCount;
				int cacheCnt = Touches.Count;
				int i;
				for(i = 0; i < cacheCnt; ++i) {
					Touches[i].EraseMask = true;
				}
				for(i = 0; i < touchCnt; ++i) {
					Touch touch = Input.GetTouch(i);
					TouchPhase touchphase = touch.phase;
					IngameTouch touchcache = null;
					if(touchphase == TouchPhase.Began) {
						if(0 < Touches.FreeCount) {
							touchcache = Touches.Alloc();
							touchcache.Reset();
							touchcache.Id = touch.fingerId;
							touchcache.Pos = NGUIPosition.TouchPosToNGUILocalPos(touch.position);
							touchcache.Phase = touchphase;
							touchcache.EraseMask = false;
						}
					}
					else {
						int id = touch.fingerId;
						for(int j = 0; j < cacheCnt; ++j) {
							if(id == Touches[j].Id) {
								touchcache = Touches[j];
								break;
							}
						}
						if(touchcache != null) {
							touchcache.Pos = NGUIPosition.TouchPosToNGUILocalPos(touch.position);
							touchcache.Phase = touchphase;
							touchcache.EraseMask = false;
						}
						else {
							if(0 < Touches.FreeCount) {
								touchcache = Touches.Alloc();
								touchcache.Reset();
								touchcache.Id = touch.fingerId;
								touchcache.Pos = NGUIPosition.TouchPosToNGUILocalPos(touch.position);
								touchcache.Phase = TouchPhase.Began;
								touchcache.EraseMask = false;
							}
						}
					}
				}
				for(i = cacheCnt - 1; 0 <= i; --i) {
					if(Touches[i].EraseMask) {
						IngameTouch touchcache = Touches[i];
						if(touchcache.Phase != TouchPhase.Ended && touchcache.Phase != TouchPhase.Canceled) {
							touchcache.Phase = TouchPhase.Canceled;
						}
						else {
							Touches.RemoveAt(i);
						}
					}
				}
                return Touches;
			}
		}
		private bool ContainsTrack(IngameTouch it,float sec) {
			it.OldChannelId = it.ChannelId;
			if(TouchTrackArea.Contains(it.Pos)) {
				bool isAutoAimed = false;
				if(it.Phase == TouchPhase.Began || it.Phase == TouchPhase.Moved || it.Phase == TouchPhase.Stationary) {
                    if (0 < BottomNotes.Count)
                    {
                        if (it.Phase == TouchPhase.Began)
                        {
                            for (var iter = BottomNotes.First; iter != null; iter = iter.Next)
                            {
                                Note bottomnote = iter.Value;
                                if (bottomnote.Judge == JUDGEMENT.None)
                                {
                                    if (bottomnote.IsLongStart || bottomnote.IsLongNote == false)
                                    {
                                        if (bottomnote.TouchRect2d.Contains(it.Pos))
                                        {
                                            if (bottomnote == it.AutoAimNote)
                                            {
                                                isAutoAimed = true;
                                            }
                                            else
                                            {
                                                float distance = (bottomnote.Pos2d - it.Pos).magnitude;
                                                if (-1 == it.AutoAimChannelId || (null != it.AutoAimNote && (it.AutoAimNote.IsEnd || JUDGEMENT.None != it.AutoAimNote.Judge)))
                                                { //-1==it.AutoAimChannelId 아무것도 자동조준되지 않은 경우					
                                                    it.SetAutoAim(bottomnote.ChannelId, distance, bottomnote);
                                                    isAutoAimed = true;
                                                }
                                                else if (it.AutoAimNote != null && it.AutoAimNote.Pos01 < bottomnote.Pos01)
                                                {
                                                    it.SetAutoAim(bottomnote.ChannelId, distance, bottomnote);
                                                    isAutoAimed = true;
                                                }
                                                else if (it.AutoAimDistance > distance)
                                                { // 기존에 자동조준된 거리가 현재 거리보다 멀면
                                                    it.SetAutoAim(bottomnote.ChannelId, distance, bottomnote);
                                                    isAutoAimed = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            for (var iter = BottomNotes.First; iter != null; iter = iter.Next)
                            {
                                Note bottomnote = iter.Value;
                                if (bottomnote.Judge == JUDGEMENT.None &&
                                    false == bottomnote.IsLongStart &&
                                    true == bottomnote.IsLongNote &&
                                    false == bottomnote.LongInfo.IsMiss &&
                                    null != bottomnote.LongInfo.Current)
                                {
                                    if (bottomnote.LongInfo.Current == bottomnote || // 첫번째 엘롱 체크
                                        bottomnote.LongInfo.Current.LongNext == bottomnote)
                                    {
                                        if (bottomnote.LongInfo.Current == bottomnote || // 첫번째 엘롱은 체크할 필요 없음
                                            0 < GetRateLong(sec, bottomnote.LongInfo.Current.LongNext.SecCali))
                                        {
                                            if (bottomnote.LongInfo.Touch == it && bottomnote.TouchRect2d.Contains(it.Pos))
                                            {
                                                if (bottomnote == it.AutoAimNote)
                                                {
                                                    isAutoAimed = true;
                                                }
                                                else
                                                {
                                                    float distance = (bottomnote.Pos2d - it.Pos).magnitude;
                                                    if (-1 == it.AutoAimChannelId || (null != it.AutoAimNote && (it.AutoAimNote.IsEnd || JUDGEMENT.None != it.AutoAimNote.Judge)))
                                                    { //-1==it.AutoAimChannelId 아무것도 자동조준되지 않은 경우					
                                                        it.SetAutoAim(bottomnote.ChannelId, distance, bottomnote);
                                                        isAutoAimed = true;
                                                    }
                                                    else if (it.AutoAimDistance > distance)
                                                    { // 기존에 자동조준된 거리가 현재 거리보다 멀면
                                                        it.SetAutoAim(bottomnote.ChannelId, distance, bottomnote);
                                                        isAutoAimed = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
				}
				else if(it.IsAlreadyAutoAim) {
					if(it.Phase == TouchPhase.Stationary || it.Phase == TouchPhase.Moved) { // 막 누르고, 홀드 또는 무브 중에
						if(it.OriginChannelId != -1 && TouchTrackRects[it.OriginChannelId].Contains(it.Pos)) { // 처음눌렀던 곳 놓지 않는 경우
							isAutoAimed = true;
						}
					}
				}

				int ct = -1;
				for(int i = 0; i < TouchTrackRects.Length; ++i) {
					if(TouchTrackRects[i].Contains(it.Pos)) {
						ct = i * TouchTrackStride;
						break;
					}
				}
				if(ct == -1) {
					if(TouchTrackSideRects[0].Contains(it.Pos)) {
						ct = 0;
					}
					else if(TouchTrackSideRects[1].Contains(it.Pos)) {
                        ct = TRACK_MAX_NUM - 1;
                    }
				}
                
				if(!it.IsAlreadyAutoAim) { // 자동조준 되지 않았을 경우 바로 대입
					it.OriginChannelId = ct;
				}
				else {
					if(it.OriginChannelId != ct) { // 조준하지 않은 곳을 터치하고 있을 경우
						if(!isAutoAimed) { // 조준하지 않은 곳을 터치하고 있지만 자동조준 노트가 존재하지 않은 경우에는 초기화
							it.ClearAutoAim();
						}
						it.OriginChannelId = ct;
					}
				}
                
				return (ct != -1 || isAutoAimed);
			}
			else {
				it.ClearAutoAim();
				it.OriginChannelId = -1;
				return false;
			}
		}
		private void UpdateInput(bool trackEnabled, float sec) {
			if(trackEnabled) {

				#region Init TrackInfo
				for(int i = 0, n = TouchTrackInfo.Length; i < n; ++i) {
					if(TouchTrackInfo[i].State == TrackInfo.TRACK_STATE.End || TouchTrackInfo[i].State == TrackInfo.TRACK_STATE.Lost) {
						TouchTrackInfo[i].State = TrackInfo.TRACK_STATE.Idle;
					}
					TouchTrackJudgement[i] = 0;
				}
				#endregion
				#region Update TrackInfo
                FixedPool<IngameTouch> ingametouches = MakeIngameTouches;
				for(int i = 0, n = ingametouches.Count; i < n; ++i) {
					IngameTouch it = ingametouches[i];
					if(it.AutoAimNote != null) {
						it.AutoAimDistance = (it.AutoAimNote.Pos2d - it.Pos).magnitude;
					}
					if(ContainsTrack(it,sec)) {
						UpdateInputParse(it);
					}
					else {
						ContainsGUI(it);
					}
					it.IsNew = false;
				}
				#endregion
				#region Update Auto Play
				if(IsAutoPlay) {
                    AutoL.Phase = TouchPhase.Ended;
					AutoR.Phase = TouchPhase.Ended;
					IngameTouch auto = null;
					auto = AutoL;
					UpdateInputParse(auto);
                    auto = AutoR;
					UpdateInputParse(auto);

				    AutoL.OriginChannelId = -1;
				    AutoR.OriginChannelId = -1;
					AutoL.IsNew = AutoR.IsNew = false;
				}
				#endregion
			}
			else {
				#region Init TrackInfo
				for(int i = 0, n = TouchTrackInfo.Length; i < n; ++i) {
					if(TouchTrackInfo[i].State != TrackInfo.TRACK_STATE.None) {
						if(TouchTrackInfo[i].State == TrackInfo.TRACK_STATE.End || TouchTrackInfo[i].State == TrackInfo.TRACK_STATE.Lost) {
							TouchTrackInfo[i].State = TrackInfo.TRACK_STATE.Idle;
						}
						else {
							TouchTrackInfo[i].State = TrackInfo.TRACK_STATE.Lost;
						}
					}
					TouchTrackJudgement[i] = 0;
				}
				#endregion
            }
		}
		private void UpdateInputParse(IngameTouch it) {
			int newChannelId = it.ChannelId;
			int oldChannelId = it.OldChannelId;
			TrackInfo newchannel = newChannelId != -1 ? TouchTrackInfo[newChannelId] : null;
			TrackInfo oldchannel = oldChannelId != -1 ? TouchTrackInfo[oldChannelId] : null;
			switch(it.Phase) {
			case TouchPhase.Began:
				if(newChannelId != -1) {
					newchannel.State = TrackInfo.TRACK_STATE.UseBegan;
					newchannel.Touch = it;
                }
				if(oldChannelId != -1) {
					if(oldChannelId != newChannelId) {
						if(oldchannel.State != TrackInfo.TRACK_STATE.End) {
							oldchannel.State = TrackInfo.TRACK_STATE.Lost;
						}
						oldchannel.Touch = null;
					}
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
                if (newChannelId != -1)
                {
                    if (newchannel.State == TrackInfo.TRACK_STATE.Use ||
                            (oldChannelId != -1 && (oldchannel.State == TrackInfo.TRACK_STATE.Use || oldchannel.State == TrackInfo.TRACK_STATE.UseBegan || oldchannel.State == TrackInfo.TRACK_STATE.UseMoved)))
                    { // 이전 Moved도 스테이트 등록 유지
                        if (oldChannelId != newChannelId)
                        {
                            newchannel.State = TrackInfo.TRACK_STATE.UseMoved;
                        }
                        else
                        {
                            newchannel.State = TrackInfo.TRACK_STATE.Use;
                        }
                        newchannel.Touch = it;
                    }
                }
				if(oldChannelId != -1) {
					if(oldChannelId != newChannelId) {
						if(oldchannel.State != TrackInfo.TRACK_STATE.End) {
							oldchannel.State = TrackInfo.TRACK_STATE.Lost;
						}
						oldchannel.Touch = null;
					}
				}
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if(newChannelId != -1) {
					newchannel.State = TrackInfo.TRACK_STATE.End;
					newchannel.Touch = null;
				}
				if(oldChannelId != -1) {
					if(oldChannelId != newChannelId) {
						oldchannel.State = TrackInfo.TRACK_STATE.End;
						oldchannel.Touch = null;
					}
                }
                break;			
			}
		}

		private void PreUpdateAutoAim(int tick, float tickReal, int tickRound) {
			if(Sequencer == null) { return; }
		}
		#endregion

		#region Note Judgement
		private void OnMiss(Note note, int tick, bool isEffect) {
			bool isFirstMiss = !note.IsLongNote || !note.LongInfo.IsMiss;
			note.SetJudgement(this, 0.0f, JUDGEMENT.Miss, tick);
			ComboCount = 0;
			if(!isEffect) {
				return;
			}
			Renderer.HideNoteGuide(note);
			if(isFirstMiss) {
				if(EnableRaveAndGauge) {
					CalcLifeAndFeverState(note.Judge);
				}
				if(EnableMiss && EnableJudgement) {
					Renderer.RenderJudgement(note, ComboCount, true);
				}
				if(EnableMiss) {
					Renderer.PlayMissShake();
				}
				if(EnableRaveAndGauge) {
					Renderer.RenderFeverAndLifeGauge(CurrentFeverIndex, CurrentGaugeNormalized, false);
				}
			}
		}

		private void UpdateViewNotes(int tick, float tickReal, int tickRound, float sec, float deltaSec, float beat01, bool isSeek) {
			if(Sequencer == null) { return; }

			int viewTick = ViewDuration + tick;
			float viewTickReal = ViewDuration + tickReal;
			BottomNotes.Clear();
			bool isLongTouched = false;
			bool isScoreChanged = false;
			LongL = LongR = null;

			if(Sequencer.ViewEvent(0, viewTick, false, BeforePlayStartEventId)) {
				RenderNoteBuffer.Clear();
				for(int i = 0; i < Sequencer.ViewEventList.Count; ++i) {
					Note note = Notes[Sequencer.ViewEventList[i]];
					if(note.IsEnd) {
						if(BeforePlayStartEventId == note.Id) {
							++BeforePlayStartEventId;
						}
						continue;
					}

					bool isDone = false;
					if(note.IsPlayNote) {
						if(!note.IsView) {
							note.IsView = true;
							if(note.IsLongStart) {
								LongNotes.AddLast(note.LongInfo);
							}
							else if(note.IsLongNote && !note.LongInfo.Start.IsView) {
								note.LongInfo.Start.IsView = true;
								LongNotes.AddLast(note.LongInfo);
							}
						}
						if(!IsPaused && IsAutoPlay) {
							UpdateAutoPlay(note, tick);
						}
						if(note.Judge == JUDGEMENT.None) {
							if(note.IsLongEnd) {
								isDone = sec > note.SecCali + SEC_JUDGEMENT_REAR_LONGEND;
							}
							else if(note.IsLongMiddle) {
								isDone = sec > note.SecCali + SEC_JUDGEMENT_REAR_LONG;
							}
							else {
								isDone = sec > note.SecCali + SEC_JUDGEMENT_REAR;
							}
							if(isDone) {
								OnMiss(note, tick, !isSeek);
							}
						}

						bool isJudgeable = false;
						bool isFirst = false;
						if(!isDone && !isSeek) {
							Renderer.UpdateNotePosition(note, viewTickReal, ViewDuration);
							RenderNoteBuffer.Add(note);
							isFirst = note.IsFirst;
							isJudgeable = (JUDGEMENT.Miss != note.Judge);
							if(note.IsLongNote) {
								isJudgeable &= note.IsLongStart || note.IsLongCurrent ||
									(note.LongInfo.Current != null && note.LongInfo.Current.LongNext == note);
							}
							isJudgeable &= 0.7f < note.PosCali01;
						}

						if(isJudgeable) {
							int combo = 0;
							JUDGEMENT prevJudge = note.Judge;
							if(note.Judge == JUDGEMENT.None) {
								isDone = UpdateNoteJudgement(tick, sec, note);
								if(isDone) {
									combo = 1;
									if(JUDGEMENT.Miss < note.Judge) {
										if(note.IsLongNote) {
											isLongTouched = true;
										}
										else if(note.IsSpecial) {
											++SpecialNoteCount[note.SpecialType];
										}
									}
								}
							}
							else if(note.IsLongCurrent && note.Judge != JUDGEMENT.Miss) {
								combo = UpdateLongTouch(tick, sec, deltaSec, note.LongInfo);
								isLongTouched |= (-1 < combo);
								if(isLongTouched) {
									if(LongL == null) {
										LongL = note.LongInfo;
									}
									else if(LongR == null) {
										LongR = note.LongInfo;
									}
								}
							}

							bool isJudgeChanged = (prevJudge != note.Judge);
							bool isComboCounted = isFirst || isJudgeChanged || !note.IsLongNote ||
								(!note.LongInfo.IsReleasedEvenOnce && !note.LongInfo.IsMissEvenOnce);
							if(isDone || isJudgeChanged || (0 < combo && note.IsLongCurrent)) {
								if(note.NoteType != Note.NOTE_TYPE.Long) {
									Renderer.HideNoteGuide(note);
								}
								if(0 < combo) {
									if(isComboCounted) {
										ComboCount += (uint)combo;
										if(ComboCountMax < ComboCount) {
											ComboCountMax = ComboCount;
										}
									}
									if(isFirst) {
										Score.AddScore(note.Judge, note.NoteType);
									}
									if(EnableRaveFx && FEVER.Fever <= CurrentFeverState) {
										Renderer.SetTopRaveBonus((uint)Mathf.Max(Score.CurrentRaveBonus, 1));
									}
									if(isFirst || isJudgeChanged || note.Judge != JUDGEMENT.Miss) {
										if(isComboCounted && EnableJudgement) {
											Renderer.RenderJudgement(note, ComboCount, isFirst);
										}
										if(isFirst) {
											if(EnableCardBonus) {
												Renderer.RenderCardBonus(note, (uint)Score.CurrentCardBonus);
											}
											if(EnableRaveAndGauge) {
												CalcLifeAndFeverState(note.Judge);
												Renderer.RenderFeverAndLifeGauge(CurrentFeverIndex, CurrentGaugeNormalized, false);
											}
										}
										if(note.Judge != JUDGEMENT.Miss) {
											if(EnableCoolbomb) {
												Renderer.RenderCoolbomb(note, isFirst);
											}
											if(note.IsLongNote && note.LongInfo.IsMiss) {
												note.LongInfo.IsMiss = false;
											}
										}
									}
									isScoreChanged = true;
								}
							}
							else if(note.Judge == JUDGEMENT.None) {
								if(note.NoteType != Note.NOTE_TYPE.Long && EnableNoteGuide) {
									Renderer.RenderNoteGuide(note);
								}
								if(TouchTrackArea.Contains(note.Pos2d)) {
									BottomNotes.AddLast(note);
								}
							}
						}
					}
					else {
						isDone = note.TickEnd < tick;
					}

					if(note.ObjectId == 1 && !IsAudioPlayStart && note.SecOrigin <= sec) {
						AudioStartSec = note.SecOrigin;
						IsAudioPlayStart = true;
						if(Audio != null) {
							float audioSec = sec - AudioStartSec;
							if(audioSec < Audio.Info.secTimeLength) {
								AudioHandle = Audio.Play(1.0f, 0.5f, audioSec, false);
								if(IsSuspended || PopupPanelObj.gameObject.activeSelf) {
									MiniAudio.Pause(AudioHandle);
								}
							}
						}
					}

					if(!note.IsLongNote) {
						if(isDone) {
							note.End();
							if(BeforePlayStartEventId == note.Id) {
								++BeforePlayStartEventId;
							}
						}
					}
					else if(note.IsLongEnd) {
						if(note.Judge != JUDGEMENT.None) {
							if(1.025f < note.Pos01) {
								note.End();
							}
						}
						else if(1.5f < note.Pos01) {
							note.End();
						}
					}
				}
			}

			LinkedListNode<LongNoteInfo> longNode = LongNotes.First;
			while(longNode != null) {
				LinkedListNode<LongNoteInfo> nextNode = longNode.Next;
				LongNoteInfo longInfo = longNode.Value;
				if(longInfo == null) {
					LongNotes.Remove(longNode);
					longNode = nextNode;
					continue;
				}
				Note last = longInfo.Last;
				for(Note part = longInfo.Start; part != null; part = part.LongNext) {
					if(last.IsEnd) {
						if(part.Judge == JUDGEMENT.None) {
							if(longInfo.IsMiss) {
								part.SetJudgement(this, 0.0f, JUDGEMENT.Miss, tick);
							}
							else {
								part.SetJudgement(this, 0.1f, JUDGEMENT.Good, tick);
								++LongExceptCount;
							}
						}
						part.End();
						if(BeforePlayStartEventId == part.Id) {
							++BeforePlayStartEventId;
						}
					}
					else if(part.IsView && part.HasLongLine) {
						if(!isSeek) {
							Renderer.RenderLongLine(part, part.LongNext, beat01, longInfo.IsMiss);
						}
					}
					else {
						break;
					}
				}
				if(last.IsEnd) {
					LongNotes.Remove(longNode);
				}
				longNode = nextNode;
			}

			for(int i = RenderNoteBuffer.Count - 1; i >= 0; --i) {
				Renderer.RenderNote(RenderNoteBuffer[i], beat01);
			}

			if(!isSeek) {
				if(EnableCoolbombLong) {
					int longLChannelId = (LongL != null && LongL.Touch != null) ? LongL.Touch.ChannelId : -1;
					int longRChannelId = (LongR != null && LongR.Touch != null) ? LongR.Touch.ChannelId : -1;
					Renderer.RenderLongCoolbomb(isLongTouched, longLChannelId, longRChannelId);
				}
				if(isScoreChanged && EnableTopScore) {
					Renderer.RenderTopView(Score.CurrentScore);
				}
			}
		}

		private bool UpdateNoteJudgement(int tick, float sec, Note note) {
			bool isInput = false;
			IngameTouch touch = null;
			TrackInfo track = TouchTrackInfo[note.ChannelId];
			switch(note.NoteType) {
			case Note.NOTE_TYPE.LongStart:
				isInput = track.State == TrackInfo.TRACK_STATE.UseBegan || track.State == TrackInfo.TRACK_STATE.UseMoved;
				touch = track.Touch;
				break;
			case Note.NOTE_TYPE.Long:
				if(note.LongInfo.IsMiss) {
					isInput = false;
					touch = track.Touch;
				}
				else if(note.LongInfo.IsReleased) {
					if(note.Judge == JUDGEMENT.None) {
						if(track.State == TrackInfo.TRACK_STATE.End) {
							if(note.IsLongEnd) {
								isInput = SEC_JUDGEMENT_FRONT_LONGEND * 0.75f >= note.SecCali - sec;
							}
						}
						else {
							isInput = track.State == TrackInfo.TRACK_STATE.UseBegan ||
								track.State == TrackInfo.TRACK_STATE.UseMoved ||
								track.State == TrackInfo.TRACK_STATE.Use;
						}
					}
					touch = track.Touch;
				}
				else if(track.State == TrackInfo.TRACK_STATE.UseBegan ||
					track.State == TrackInfo.TRACK_STATE.UseMoved ||
					track.State == TrackInfo.TRACK_STATE.Use ||
					track.State == TrackInfo.TRACK_STATE.Lost) {
					if(note.IsLongSlide) {
						isInput = true;
					}
					else if(note.Judge == JUDGEMENT.None) {
						isInput = note.SecCali - SEC_JUDGEMENT_FRONT_LONG <= sec || note.SecCali + SEC_JUDGEMENT_REAR_LONG >= note.SecCali;
					}
					else {
						isInput = note.SecCali >= sec;
					}
					touch = track.Touch;
				}
				break;
			default:
				isInput = TrackInfo.TRACK_STATE.UseBegan == track.State;
				touch = track.Touch;
				break;
			}

			if(!isInput || TouchTrackJudgement[note.ChannelId] != 0) {
				return false;
			}

			bool isForcedGood = false;
			float rate = note.IsLongEnd ? GetRateLongEnd(sec, note.SecCali) :
				(note.IsLongMiddle ? GetRateLong(sec, note.SecCali) : GetRate(sec, note.SecCali));
			if(0.0f < rate && (note.NoteType == Note.NOTE_TYPE.Long || note.IsLongSlide)) {
				if(track.State != TrackInfo.TRACK_STATE.End) {
					if(note.LongInfo.IsMissEvenOnce || note.LongInfo.IsReleasedEvenOnce) {
						rate = 0.1f;
						isForcedGood = true;
					}
					else if(note.LongPrev != null) {
						rate = note.LongPrev.JudgeRate;
					}
					note.LongInfo.IsReleased = false;
				}
				else {
					note.LongInfo.IsReleased = note.LongInfo.IsReleasedEvenOnce = true;
					rate = 0.1f;
				}
			}

			if(0.0f < rate) {
				JUDGEMENT judge = isForcedGood ? JUDGEMENT.Good : CheckJudgementByTiming(rate);
				if(judge != JUDGEMENT.None) {
					if(note.IsLongNote) {
						note.LongInfo.Touch = touch;
					}
					TouchTrackJudgement[note.ChannelId] = 1;
					if(note.IsLongMiddle && note.LongPrev != null) {
						if(!isForcedGood && note.LongPrev.Judge != JUDGEMENT.None) {
							judge = note.LongPrev.Judge;
						}
						else if(judge != JUDGEMENT.Good) {
							judge = JUDGEMENT.Good;
							rate = 0.1f;
						}
					}
					else if(judge == JUDGEMENT.Perfect && CheckJudgementByPosition(note.ChannelId, track)) {
						judge = JUDGEMENT.SuperPerfect;
						rate = 1.0f;
					}
					note.SetJudgement(this, rate, judge, tick);
					return true;
				}
			}
			return false;
		}

		private int UpdateLongTouch(int tick, float sec, float deltaSec, LongNoteInfo longInfo) {
			bool isHolding = false;
			for(int i = 0, n = Touches.Count; i < n; ++i) {
				int channelId = Touches[i].ChannelId;
				if(0 <= channelId && channelId < TouchTrackInfo.Length) {
					TrackInfo.TRACK_STATE state = TouchTrackInfo[channelId].State;
					if(state == TrackInfo.TRACK_STATE.Use || state == TrackInfo.TRACK_STATE.UseBegan || state == TrackInfo.TRACK_STATE.UseMoved) {
						isHolding = true;
						break;
					}
				}
			}
			if(!isHolding) {
				return -1;
			}
			int combo = 0;
			longInfo.ComboDuration += deltaSec / ComboDivision;
			if(1.0f < longInfo.ComboDuration) {
				combo = (int)longInfo.ComboDuration;
				longInfo.ComboDuration -= combo;
			}
			return combo;
		}

		private void UpdateAutoPlay(Note note, int tick) {
			bool isPress = false;
			TrackInfo.TRACK_STATE state = TrackInfo.TRACK_STATE.UseBegan;
			switch(note.NoteType) {
			case Note.NOTE_TYPE.Default:
			case Note.NOTE_TYPE.LongStart:
			case Note.NOTE_TYPE.Long:
				if(note.Judge == JUDGEMENT.None && note.Tick <= tick) {
					isPress = true;
					state = TrackInfo.TRACK_STATE.UseBegan;
				}
				break;
			}
			if(!isPress) {
				return;
			}
			IngameTouch auto = (AutoL.OriginChannelId == -1) ? AutoL : ((AutoR.OriginChannelId == -1) ? AutoR : null);
			if(auto != null) {
				int channelId = note.ChannelId;
				auto.OriginChannelId = channelId;
				auto.Phase = (state == TrackInfo.TRACK_STATE.UseBegan) ? TouchPhase.Began : TouchPhase.Moved;
				auto.Pos = TouchTrackRects13Key[channelId].transform.localPosition;
				TouchTrackInfo[channelId].State = state;
				TouchTrackInfo[channelId].Touch = auto;
			}
		}
		#endregion

		#region Gameplay Option
		public static bool IsTutorialNext = false;
		#endregion

        #region Laster Notes
        [HideInInspector]
        public CachedList<Note> BottomNotes;
        [HideInInspector]
        public CachedList<LongNoteInfo> LongNotes;
        [HideInInspector]
        public FastArray<Note> SingleNotes;
        #endregion

		[HideInInspector]
		public TrackInfo[] TouchTrackInfo; // 레일 터치 정보.
		[HideInInspector]
		public int[] TouchTrackJudgement;
        [HideInInspector]
        public int TouchTrackStride;

		#region Long/Auto Touch
		private LongNoteInfo LongL;
		private LongNoteInfo LongR;
		private IngameTouch AutoL = new IngameTouch(10001);
		private IngameTouch AutoR = new IngameTouch(10002);
		#endregion
		#region AntiGC Buffer
		private FastArray<Note> RenderNoteBuffer = new FastArray<Note>(1024);
		#endregion
		#region Framerate check
		private const int CheckFrame1_Initial = 3;
		private const int CheckFrame2_Initial = 10;
		private int CheckFrame1 = CheckFrame1_Initial;
		private int CheckFrame2 = CheckFrame2_Initial;
        private bool IsLoaded = false;
		#endregion

		#region Ingame State

        private bool IsPlayStart = false;
        private int tickPrev = 0;
        private float tickRealPrev = 0.0f;
        private int tickRoundPrev = 0;
        private float secPrev = 0.0f;
        private float beat01Prev = 0.0f;
        private float measure01Prev = 0.0f;
        private float measurePrev = 0.0f;
		private float remain_sec = 0.0f;


		private int AudioSyncCheckFrame = 0;


		#region Tutorial
		public void GameInit() {
            this.State = IngameView.STATE.Waiting;
            this.CheckFrame1 = CheckFrame1_Initial;
		}

		public void GameReady() {
            this.State = IngameView.STATE.Idle;
            UnityExtension.UnloadUnusedAndGC();

			if(Fade.IsActive) {
				Fade.In(Color.black,1.0f,delegate() {
                    if (false == IsCustomMode)
                    {
                        this.State = IngameView.STATE.ReadyToStart;
                        GameStart();
                    }
                });
			}
			else {
                this.State = IngameView.STATE.ReadyToStart;
				if(false == IsCustomMode) {
					GameStart();
				}
			}
		}

		public void GameStart() {
            if (false == IsUsingThemeBonus)
            {
                GameFireRun();
            }
            else
            {
                this.State = IngameView.STATE.Intro;
                this.PopupThemeBonus.Play();
            }
		}

		public void GameFireRun() {
			Play(IsTestMode ? TestPlayTime : 0.0f);
            this.State = IngameView.STATE.Running;
			CheckFrame2 = CheckFrame2_Initial;
			if(PopupPause.gameObject.activeSelf) {
				Pause();
			}
			else if(IsSuspended) {
				if(IsCustomMode) {
					Pause();
				}
				else {
					OpenPausePopup();
				}
            }
            UnityExtension.UnloadUnusedAndGC();
            Update();
		}
		#endregion
		#endregion
		#region Suspend
		private bool IsSuspended = false;
		#endregion
        #region Hide Var
        private Wait.Data PauseContinueHandle = null;

		private int PauseContinueAudioHandle = -1;
		private int PauseContinueAudioHandleUniqueKey = -1;

		private bool IsGameOver = false;
		#endregion

		#region Override MonoBehaviour
		public static void WriteFatalLog(string log){
            Debug.LogWarning(log);
		}

		private static void SetupFatalLog() {
		}

        protected void Awake()
        {
			BtnPause.gameObject.SetActive(!IngameView.IsSyncMode);
			SetupFatalLog();

            JudgementCount = new int[(int)JUDGEMENT.MaxNum];
            SpecialNoteCount = new int[SpecialNoteMax];

            if (false == enabled)
            {
                return;
            }

            Touches = new FixedPool<IngameTouch>(16, 16, delegate(FixedPool<IngameTouch> x) {
				return new IngameTouch();
			});
			TouchTrackInfo = new TrackInfo[TRACK_MAX_NUM];
			TouchTrackJudgement = new int[TRACK_MAX_NUM];

            JudgementScoreRate[(int)JUDGEMENT.Miss] = GameControl.JudgementScoreMiss;
            JudgementScoreRate[(int)JUDGEMENT.Good] = GameControl.JudgementScoreGood;
            JudgementScoreRate[(int)JUDGEMENT.Perfect] = GameControl.JudgementScorePerfect;
            JudgementScoreRate[(int)JUDGEMENT.SuperPerfect] = GameControl.JudgementScoreSuperPerfect;

            JudgementLifeRate[(int)JUDGEMENT.Miss] = 0.0f;
            JudgementLifeRate[(int)JUDGEMENT.Good] = GameControl.JudgementLifeGood;
            JudgementLifeRate[(int)JUDGEMENT.Perfect] = GameControl.JudgementLifePerfect;
            JudgementLifeRate[(int)JUDGEMENT.SuperPerfect] = GameControl.JudgementLifeSuperPerfect;
        }
        
        void Start() {
#if UNITY_EDITOR
			IngameView.Instance = this;
#else
            IngameView.Instance = this;
#endif
			GameInit();
            
            for (int i = 0; i < (int)TRACK_MAX_NUM; ++i)
            {
                TouchTrackInfo[i] = new TrackInfo();
                TouchTrackJudgement[i] = 0;
            }

            this.PopupPanelObj.Rebuild(this.PopupPanelObj.gameObject, false);
            this.PopupPause.Rebuild(this.PopupPause.gameObject, false);
            this.PopupPauseContinue.Rebuild(this.PopupPauseContinue.gameObject, false);
            this.PopupGameOver.Rebuild(this.PopupGameOver.gameObject, false);
			this.WaitCollider.gameObject.SetActive(false);

			if(IsTestMode) {
				Load();
			}
		}

        #endregion
        #region Update
        void Update() {
			switch(this.State) {
            case IngameView.STATE.Waiting:
                if(IsLoaded) {
                    GameReady();
                }
                break;
            case IngameView.STATE.Intro:
                if (false == this.PopupThemeBonus.IsOpened)
                {
                    GameFireRun();
                }
                UpdateEmpty();
                break;
            case IngameView.STATE.Running:
				if(0 < this.CheckFrame2) {
					this.CheckFrame2 -= 1;
					System.GC.Collect();
				}
				UpdateGame();
				break;
            case IngameView.STATE.EndingRaveFinal:
				UpdateEmpty();
				break;
			}
		}
		#region Seq/Audio
        #region Run
        void UpdateGame() {
			int tickPrev = this.tickPrev;
			float tickRealPrev = this.tickRealPrev;
			int tickRoundPrev = this.tickRoundPrev;
			float secPrev = this.secPrev;
			float beat01Prev = this.beat01Prev;
			float measure01Prev = this.measure01Prev;
			float measurePrev = this.measurePrev;
			bool playing = false;
			if(Sequencer != null) {
				playing = Sequencer.IsPlaying();
				if(playing) {
					int play_complete = 1;
                    play_complete = Sequencer.Update();
					if(0 == play_complete || 0 > play_complete) {
						if(this.State != STATE.Ending && this.State != STATE.EndingRaveFinal) {
							Stop();
							if(Sequencer.IsEnd() && !IsCustomMode) {
								OnEnd();
							}
						}
						if(this.State == STATE.Ending) {
							return;
						}
					}
				}
				tickPrev = Sequencer.Tick;
				tickRealPrev = (float)Sequencer.TickReal;
				tickRoundPrev = (int)(tickRealPrev + 0.5);
				secPrev = Sequencer.Sec;
				beat01Prev = Sequencer.Beat01;
				measure01Prev = Sequencer.Measure01;
				measurePrev = Sequencer.Measure;
			}
			else {
				float now = Time.time;
				beat01Prev = now % 0.5f / (0.5f);
				measure01Prev = now % 2.0f / 2.0f;
            }

			Renderer.BeginRender();
			PreUpdateAutoAim(tickPrev,tickRealPrev,tickRoundPrev);
			UpdateInput(playing,secPrev);
			if(LongL != null && LongL.Touch != null) {
				if(LongL.Touch.Phase == TouchPhase.Ended || LongL.Touch.Phase == TouchPhase.Canceled) {
                    LongL.IsReleased = LongL.IsReleasedEvenOnce = true;
					if(LongL.Current != null) {
						LongL.Current = LongL.Current.LongNext;
					}
                }
            }
			if(LongR != null && LongR.Touch != null) {
				if(LongR.Touch.Phase == TouchPhase.Ended || LongR.Touch.Phase == TouchPhase.Canceled) {
                    LongR.IsReleased = LongR.IsReleasedEvenOnce = true;
					if(LongR.Current != null) {
						LongR.Current = LongR.Current.LongNext;
					}
                }
            }
			LongL = LongR = null;
            float deltaSec = (secPrev > this.secPrev) ? (secPrev - this.secPrev) : 0.0f;
            UpdateViewNotes(tickPrev, tickRealPrev, tickRoundPrev, secPrev, deltaSec, beat01Prev, false);
            float remain_sec = deltaSec + this.remain_sec;
            const float renderSideSec = 1.0f / 30.0f;
            if (renderSideSec <= remain_sec)
            {
                Renderer.RenderSide(beat01Prev);
                this.remain_sec = (remain_sec - renderSideSec);
            }
            else
            {
                this.remain_sec = remain_sec;
            }

            UpdateCard(playing, measurePrev, secPrev);
			Renderer.EndRender(TouchTrackInfo);

			UpdateAudioSync();

			this.tickPrev = tickPrev;
			this.tickRealPrev = tickRealPrev;
			this.tickRoundPrev = tickRoundPrev;
			this.secPrev = secPrev;
			this.beat01Prev = beat01Prev;
			this.measure01Prev = measure01Prev;
			this.measurePrev = measurePrev;
		}
		#endregion
		#region Exception
		private void UpdateEmpty() {
			Renderer.BeginRender();
			Renderer.EndRender(TouchTrackInfo);
		}
		#endregion
		#region Audio Sync
		private void UpdateAudioSync() {
			if(AudioHandle != -1) {
				int audioState = MiniAudio.GetState(AudioHandle);
				if(MiniAudio.AUDIO_STATE.PLAY == audioState ||
					MiniAudio.AUDIO_STATE.ST_PLAY == audioState ||
					MiniAudio.AUDIO_STATE.LOOP_PLAY == audioState) {
					float audioSecTime = MiniAudio.GetSecTime(AudioHandle);
					float songSec = AudioSyncSec;
					if(audioSecTime != songSec) {
						float elapsed = (songSec > audioSecTime) ? (songSec - audioSecTime) : (audioSecTime - songSec);
						if(0.05f <= elapsed) {
							++AudioSyncCheckFrame;
							if(20 < AudioSyncCheckFrame) {
								AudioSyncCheckFrame = 0;
                                float songSecApply = ((songSec > audioSecTime) ? (elapsed * 0.5f) : 0.0f) + songSec;
                                MiniAudio.SetSecTime(AudioHandle, songSecApply);
							}
							return;
						}
					}
				}
			}
			AudioSyncCheckFrame = 0;
		}
		#endregion
		#region Unknown
        public void ForceStageClear()
        {
			for(int i = 0; i < Notes.Count; ++i) {
				Note note = Notes[i];
				JUDGEMENT judge = note.Judge;
				if(judge == JUDGEMENT.None) {
					note.SetJudgement(this, 0.0f,JUDGEMENT.Miss,(Sequencer != null) ? Sequencer.Tick : 0);
				}
			}
			Stop();
			OnEnd();
		}
		private void ContainsGUI(IngameTouch it) {
			if(it.Phase != TouchPhase.Began) {
				return;
			}
            if (this.BtnPauseCode.rect.Contains(it.Pos) && this.BtnPause.CachedGameObject.activeSelf)
            {
                this.BtnPause.PressColor(true);
                OnPauseButton();
				return;
			}
		}

		public void OnPauseButton() {
			if(PopupGameOver.gameObject.activeSelf) { return; }
			PlaySfx(INGAME_SFX.PAUSE);
			OpenPausePopup();
		}

		private void OpenPausePopup() {
			UICamera.EnableProcessTouch = true;
			if(PopupPauseContinue.gameObject.activeSelf) {
				if(PauseContinueHandle != null) {
					Wait.Stop(PauseContinueHandle);
					PauseContinueHandle = null;
				}
				if(PauseContinueAudioHandle != -1) {
					if(0 <= MiniAudio.mina_is_valid(PauseContinueAudioHandle, PauseContinueAudioHandleUniqueKey)) {
						MiniAudio.Stop(PauseContinueAudioHandle);
					}
					PauseContinueAudioHandle = -1;
					PauseContinueAudioHandleUniqueKey = -1;
				}
				PopupPauseContinue.AnimationPlayAndShow(false, true);
			}
			PopupPanelObj.gameObject.SetActive(true);
			PopupPause.gameObject.SetActive(true);
			Pause();
		}

		public void ShowGameOverPopup(int headphoneCount) {
			PlaySfx(INGAME_SFX.GAMEOVER);
			PopupPanelObj.gameObject.SetActive(true);
			PopupGameOver.AnimationPlayAndShow(true, true);
			HeadphoneNum.Value = (uint)headphoneCount;
			PopupPause.gameObject.SetActive(false);
			PopupPauseContinue.gameObject.SetActive(false);
		}

		private void OnGameOver() {
			if(PopupGameOver.gameObject.activeInHierarchy || IsGameOver) { return; }
            IsGameOver = true;
			UICamera.EnableProcessTouch = true;
            BtnPause.isEnabled = false;
            Pause();

			DoEvent((int)EVENT.Gameover, null);
		}

		private void OnEnd() {
            // 레이브게이지 직전 효과(성공했을 경우에만 시작하는데 그러면 이 값이 0일 이유가 없으므로 문제 없음)
            if (0 < this.Score.CurrentRaveBonus && FEVER.Begin < CurrentFeverState)
            {
                this.State = STATE.EndingRaveFinal;
                int currentBonus = this.Score.ApplyRaveBonus();
                this.Renderer.RenderTopView(this.Score.CurrentScore);
                this.Renderer.PlayRaveComplete(currentBonus);

                // SFX와 화면연출을 위해 블로킹 걸어줌
                this.Renderer.HideTopRaveBonus(false);
                Wait.Active(3.0f, true, (h) =>
                {
                    OnClose();
                });
            }
            else
            {
                OnClose();
            }
		}

        private void OnClose()
        {
            this.State = STATE.Ending;
            Fade.Out(Color.black, 0.5f, delegate()
            {
                DoEvent((int)EVENT.Clear, null);
            });
        }

		void OnDestroy() {
			Unload();
		}

		public void Unload() {
			if(!Instance) {
				return;
			}
			Instance = null;
			Stop();
			if(Sequencer != null) {
                Sequencer.Close();
				Sequencer = null;
			}
			if(Context != null) {
                Context.Close();
				Context = null;
			}
			if(PreloadedIngameSfxs != null) {
				for(int i = 0; i < PreloadedIngameSfxs.Count; ++i) {
					MiniAudio audio = PreloadedIngameSfxs[i];
					if(audio != null) {
						audio.Close();
					}
				}
				PreloadedIngameSfxs.Clear();
				PreloadedIngameSfxs = null;
			}
            if(Audio != null) {
                Audio.Close();
                Audio = null;
				AudioHandle = -1;
            }
            Notes = null;
			PlayNoteCount = 0;
			if(LoadingDatas != null) {
				LoadingDatas.Clear();
			}
		}
		#endregion
		#endregion
		#endregion
		#endregion

        public void OnClickContinue()
        {
            this.BtnPause.PressColor(false);
			UICamera.EnableProcessTouch = false; // 애니메이션 백키 대응
            PauseContinueAudioHandle = PlaySfx(INGAME_SFX.RESUMEBEEP);
			PauseContinueAudioHandleUniqueKey = MiniAudio.GetUniqueKey(PauseContinueAudioHandle);
            PopupPause.gameObject.SetActive(false);
			PopupPauseContinue.AnimationPlayAndShow(true, true);
            PauseContinueHandle = Wait.Active(3.0f, true, delegate(Wait.Data _) {
				PauseContinueAudioHandle = -1;
				PauseContinueAudioHandleUniqueKey = -1;
				PauseContinueHandle = null;
				PopupPauseContinue.AnimationPlayAndShow(false, true);
                PopupPanel.gameObject.SetActive(false);
                Resume();
            });
        }
        

        private void OnClickLeave()
        {
			PlaySfx(INGAME_SFX.SELECT);
            DoEvent((int)EVENT.Leave, null);
        }

		private void OnClickRetry() {
			DoEvent((int)EVENT.Retry, null);
		}

		private void OnClickSelectMusic() {
			DoEvent((int)EVENT.SelectMusic, null);
		}

        #region Hide Function

        public void AppSuspend() {
			IsSuspended = true;
			if(IsCustomMode) {
				if(State == STATE.Running) {
					Pause();
				}
			}
			else {
                if(STATE.Running == State && false == PopupGameOver.gameObject.activeSelf) {
					OpenPausePopup();
				}
			}
		}

		public void AppResume() {
			IsSuspended = false;
			if(IsCustomMode) {
				if(State == STATE.Running) {
					Resume();
				}
			}
			else {
				if(STATE.Running == State) {
					Pause();
				}
            }
        }
        #endregion
    }
}

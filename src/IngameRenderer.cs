/*
 * Drives the in-game play screen's NGUI widgets: notes, long-note lines, judgement and coolbomb
 * effects, gauges, scores and card-tier colours. Awake prepares cached widgets, animation states
 * and sprite lookups once, and Clear resets them before a song. Each frame the caller brackets its
 * work with BeginRender, then per-note UpdateNotePosition and the Render* calls, then EndRender,
 * which flushes the batched note and line sprites and advances tracks, gauges, the score tween and
 * the miss shake. LateUpdate finishes the fever particle batches only when BeginRender ran that
 * frame. FeverLevel, FeverFxSelected and the current tier colours are shared state that later
 * calls read to pick sprite indices, gauges and colours.
 */
using System;
using System.Text;

using UnityEngine;

using com.quaretra.project;
using com.quaretra.project.audio;
using com.quaretra.project.asset;
using com.quaretra.project.ngui;

using Ext.Collection.AntiGC;
using Ext.Unity3D;

namespace Quaretra
{
	/// <summary>
	/// Ingame(플레이중 진행되는 음악게임 페이즈) 에서의 화면 렌더러입니다.
	/// 렌더러는 IngameView와 Mono사이를 중계합니다.
	/// IngameView로부터 받는 정보와 이펙/사운드 연출의 요청을 받아서 렌더러에게 전달하며
	/// 역으로 이펙/사운드 연출이 종료되는 등 정보계의 처리를 대리합니다.
	/// </summary>
	public class IngameRenderer : MonoBehaviour
	{
		//
		// NGUI관련
		//------------------------------------------------------------------------
		// 메인 패널
		public UIPanel MainPanel = null;
		// Object 클래스의 스프라이트를 관리하는 아틀라스
		public UIAtlas ObjectAtlas = null;
		/// <summary>
		/// Awake sets this object's active state from IngameView.EnableHud.
		/// </summary>
		public UICache HudBase = null;
		public UIAtlas HudAtlas = null;
		// 배경 텍스쳐
		public UITexture BG = null;

		//
		// Note
		//------------------------------------------------------------------------
		// Note의 랜더링을 제어하는 Sorter
		public UIBatchSpriteSorter NoteBatchSorter = null;
		// 파티클의 랜더링을 제어하는 Sorter
		public UIBatchSpriteSorter ParticleBatchSorter = null;
		// Note의 CutOut량
		public float NoteCutOut = 0.5f;
		// Note를 일괄 처리하는 BatchSprite
		public UIBatchSprite NoteBatchSprite = null;
		// Note의 선을 일괄 처리하는 BatchPolySprite
		public UIBatchPolySprite LineBatchPolySprite = null;
		// Line의 CutOut량
		public float LineCutOut = 0.5f;
		// 특수노트의 크기 : 1 tick 위치에서 0.5f progress에 있을 때의 크기, 2 tick 위치에서 1.0f progress에 있을 때의 크기
		public Vector3 NoteScaleMaximum;
		/// <summary>
		/// Used instead of NoteScaleMaximum only for the rendered size of long-note middle and end
		/// parts; only its x and y reach RenderSize2d.
		/// </summary>
		public Vector3 LongNoteScaleMaximum;
		// 노트 표시에 필요한 원근 변형을 하는 트랙
		public Perspective2dSettings Perspective2dSetting = null;
		// 노트 채널마다의 Coolbomb(노트가 채널 하단을 통과했을 때 셀 수 있는 이펙트)
		public UICache[] NoteCoolbombs = null;
		/// <summary>
		/// Indexed by note channel id in RenderCoolbomb for special notes, in parallel with
		/// NoteCoolbombs.
		/// </summary>
		public UICache[] SpecialNoteCoolBombs = null;
		/// <summary>
		/// Indexed by a special-note slot or type; each entry's StartIndex points into
		/// NoteBatchSprite.SpriteNames.
		/// </summary>
		public SpecialNoteResourceData[] SpecialNoteResources = null;
		[Serializable]
		public class SpecialNoteResourceData
		{
			/// <summary>
			/// First of twelve consecutive entries in NoteBatchSprite.SpriteNames that
			/// SetupSpecialNoteAnimations writes and RenderNote cycles through by beat.
			/// </summary>
			public int StartIndex;
			public int MaxNum;
			public SpecialNoteResourceData(int s, int m)
			{
				StartIndex = s;
				MaxNum = m;
			}
		}
		public UICache SpecialNoteSpeech;
		public UICache SpecialArtist;
		/// <summary>
		/// Indexed by note.SpecialType in RenderJudgement; filled by LoadArtistSprites or
		/// LoadArtistSprites_FromLoadedData.
		/// </summary>
		public FastArray<UIAtlas.Sprite> SpecialArtistSprites;
		// 타겟이 되는 판정선의 좌우단에 붙는 쇠꾸러미 비슷한 이펙트
		public UICache TargetBarAnimObj = null;
		// 판정 지표
		public JudgeFx[] Judges = null;
		[Serializable]
		public class JudgeFx
		{
			// 판정 텍스트
			public UICache Text = null;
			// 판정별 Combo 관련 설정 (SuperPerfect 전용)
			public UICache Combo = null;
			/// <summary>
			/// Receives the combo count whenever this judgement's Combo object is shown.
			/// </summary>
			public UINumber ComboNum = null;
		}
		// 콤보에 대한 텍스트
		public UINumber ComboSuperNum = null;
		//
		public UICache JudgeCardFxBase;
		/// <summary>
		/// Indexed by current card tier + 1, the same index used for JudgeCardFxs.
		/// </summary>
		public AnimationClip[] JudgeCardFxAnim;
		/// <summary>
		/// Built in Awake in parallel with JudgeCardFxAnim, holding each clip's state on
		/// JudgeCardFxBase.
		/// </summary>
		private AnimationState[] JudgeCardFxAnimState;
		public UICache[] JudgeCardFxs;
		//
		public Transform  MissShakeAnimTrans;
		/// <summary>
		/// Peak horizontal offset of the miss shake, scaled down as the remaining time runs out.
		/// </summary>
		public float MissShakeAnimPower = 10.0f;
		/// <summary>
		/// Exponent applied to the remaining-time ratio; higher values make the shake die off
		/// faster.
		/// </summary>
		public float MissShakeAnimAccel = 2.0f;
		public float MissShakeAnimSec = 0.5f;
		/// <summary>
		/// Counts down from MissShakeAnimSec to zero; any positive value means the shake is
		/// running.
		/// </summary>
		public float MissShakeAnimSecRemain;
		/// <summary>
		/// Played by RenderGaugeSiren while the life gauge is below about a third.
		/// </summary>
		public UICache GaugeSiren;

		[Serializable]
		public class CardBonusData
		{
			public UICache Obj;
			public UINumber Num;
			public UISpriteColor Color;
		}
		/// <summary>
		/// Shown by RenderCardBonus with its number tinted by the current tier font colour.
		/// </summary>
		public CardBonusData CardBonus;
		
		//
		// Card
		//------------------------------------------------------------------------
		// 카드
		public UICache CardBase = null;

		//
		// Track
		//------------------------------------------------------------------------
		// 트랙(각 입력 채널)을 터치했을 때 반짝거리는 악셀로미터
		public UICache[] TouchTracks = null;
		public UISpriteColor[] TouchTrackColors = null;
		public AnimationClip TouchTrackOut;
		/// <summary>
		/// Built in Awake from each touch track's animation, with playback speed set to 10.
		/// </summary>
		private AnimationState[] TouchTrackOutAnimState;
		public UIAtlas TouchTrackAtlas = null;
		/// <summary>
		/// Indexed by fever level in RenderFeverAndLifeGauge, so it needs an entry for every level
		/// used.
		/// </summary>
		public string[] TouchTrackSprNames = {
				"press line_1", "press line_1", "press line_2", "press line_3", "press line_4", "press line_5", };
		public FastArray<UIAtlas.Sprite> TouchTrackSprites;
		/// <summary>
		/// Indexed by card tier + 1 in SetCardTierColor to pick the side animation clip.
		/// </summary>
		public string[] SideAniNames = {
				"alpha_beat_pingpong_C", "alpha_beat_pingpong_C", "alpha_beat_pingpong_B", "alpha_beat_pingpong_A", "alpha_beat_pingpong_S", "alpha_beat_pingpong_R", };
		public UICache[] Sides = null;
		public UICache[] SideEffs = null;
		public UISpriteColor[] SideEffsColor = null;
		public Perspective2dSettings Side2dSetting = null;
		public UICache SideBallLeft = null;
		public UICache SideBallRight = null;
		public UICache SideBallLeftTrans = null;
		public UICache SideBallRightTrans = null;
		// 옆 구슬의 스프라이트를 관리하는 아틀라스
		public UIAtlas SideBallAtlas = null;
		/// <summary>
		/// Indexed by card tier + 1 in SetCardTierColor to pick the side ball sprite.
		/// </summary>
		public String[] SideBallSprNames = {
				"Main_side light_C", "Main_side light_C", "Main_side light_B", "Main_side light_A", "Main_side light_S", "Main_side light_R", };
		public FastArray<UIAtlas.Sprite> SideBallSprites;
		// 현재 노트가 HitBarCripper를 통과하기 직전에 희미한 흰색을 나타내는 표시
		public UICache[] Guides = null;
		/// <summary>
		/// Looked up once in Awake and assigned to a guide only when its sprite differs.
		/// </summary>
		private UIAtlas.Sprite GuideSprite;
		/// <summary>
		/// Guide alpha ramps from 0 at accelerated position 0.30 to 1 at 0.80; e.g. 0.55 gives
		/// (0.55 - 0.30) / 0.50 = 0.5.
		/// </summary>
		private const float GUIDE_ALPHA_START = 0.30f;
		private const float GUIDE_ALPHA_LAST = 0.80f;
		private const float GUIDE_ALPHA_LENTH = (GUIDE_ALPHA_LAST - GUIDE_ALPHA_START);
		private const float GUIDE_ALPHA_END = 1f; 

		//
		// Top
		//------------------------------------------------------------------------
		public const float LineHeightScale = 0.4f;
		// 화면 좌상단에 표시되는 스코어
		public UICache TopScoreBase = null;
		/// <summary>
		/// Activated by SetTopMission in both of its branches.
		/// </summary>
		public UICache TopScoreText = null;
		public UINumber TopScore = null;
		[HideInInspector]
		public float TopScoreAnimStart = 0;
		[HideInInspector]
		public int TopScoreOrigin = 0;
		[HideInInspector]
		public int TopScoreTarget = 0;
		[HideInInspector]
		public bool TopScoreAnim = false;
		/// <summary>
		/// Seconds the score tween takes to reach its target.
		/// </summary>
		public float TopScoreAnimDelayTime = 0.25f;
		// 레이브 보너스
		public UICache TopScoreRaveBonusBase = null;	// 레이브 성공시 점수에 추가되는 상금 표시 텍스트의 부모
		public UINumber TopScoreRaveBonus = null;	// 레이브 성공시 점수에 추가되는 상금 표시 텍스트

		/// <summary>
		/// Shown only when SetTopMission receives a positive count.
		/// </summary>
		public UICache TopMissionBase = null;
		public UINumber TopMission = null;
		public Animation TopRaveTextLoopAnim;
		[HideInInspector]
		public AnimationState TopRaveTextLoopAnimState;


        //우하단의 보너스 표시 Base
        public UICache TopRaveBonusBase = null;
        
        //보너스 표시 텍스트
        public UINumber TopRaveBonus = null;
        
        //보너스 이펙트
        public UICache TopRaveBonusEffect = null;

        //이펙트의 애니메이션
        public AnimationClip TopRaveBonusAppear = null;
        /// <summary>
        /// Swapped in by HideTopRaveBonus for the non-forced hide.
        /// </summary>
        public AnimationClip TopRaveBonusDisappear = null;

        //테이터 Appear와 Disappear 의 AnimationState 클래스
        AnimationState TopRaveBonusAppearState = null;
        /// <summary>
        /// States taken in Awake from TopRaveBonusBase's animation, so both clips must exist on it.
        /// </summary>
        AnimationState TopRaveBonusDisappearState = null;

        //보너스 텍스트가 출력중인지 확인하는 변수
        [HideInInspector]
        public bool IsShowTopRaveBonus = false;


		//
		// Fever
		//------------------------------------------------------------------------
		// 레이브, 보컬, 스크래치 별 Fx설정
		public FeverFx[] FeverFxs = null;
		// RenderLifeAndFever에 처음 넘어온 값으로 초기화되며 RenderFeverはFeverLevelに合わせてメンバを切り替える
		[HideInInspector]
		public FeverFx FeverFxSelected = null;
		// 현재 수준
		[HideInInspector]
		public int FeverLevel = 0;
		// 배경
		public UICache FeverBg = null;
		/// <summary>
		/// Rebuilt as visible in Collect.
		/// </summary>
		public UICache FeverText = null;
		/// <summary>
		/// Fade time passed to FeverFx.Hide and Up on level changes unless forced.
		/// </summary>
		public float FeverFadeOutTime = 1.5f;
		/// <summary>
		/// Fade time passed to SetFocus for the newly selected fever level unless forced.
		/// </summary>
		public float FeverFadeInTime = 1.5f;
		// 실패시 붉게 일그러지는 애니메이션을 표시하는 외피
		public UIFrameAnimationGauge LifeGaugeEraseBack = null;
		/// <summary>
		/// Drives LifeGaugeEraseBack's animated value; at fever level 0 it follows the gauge value,
		/// otherwise it is pinned at 1.
		/// </summary>
		public UIGaugeNormalizedAction LifeGaugeEraseBackAction = null;


		// 
		// pseudo card change
		//------------------------------------------------------------------------
		public UnityEngine.Color[] CardTierColorsEff = new UnityEngine.Color[]{
				new UnityEngine.Color(0.333f, 0.333f, 0.333f), new UnityEngine.Color(0f, 0f, 1f),
				new UnityEngine.Color(0f, 1f, 0f), new UnityEngine.Color(1f, 0f, 0f), new UnityEngine.Color(1f, 0f, 1f) };
		/// <summary>
		/// Indexed by card tier + 1, so tier -1 maps to the first entry and the five entries cover
		/// tiers -1 to 3.
		/// </summary>
		public UnityEngine.Color[] CardTierColorsFont = new UnityEngine.Color[]{
				new UnityEngine.Color(0.333f, 0.333f, 0.333f), new UnityEngine.Color(0f, 0f, 1f),
				new UnityEngine.Color(0f, 1f, 0f), new UnityEngine.Color(1f, 0f, 0f), new UnityEngine.Color(1f, 0f, 1f) };
		public UnityEngine.Color[] CardTierColorsGlow = new UnityEngine.Color[]{
				new UnityEngine.Color(0.333f, 0.333f, 0.333f), new UnityEngine.Color(0f, 0f, 1f),
				new UnityEngine.Color(0f, 1f, 0f), new UnityEngine.Color(1f, 0f, 0f), new UnityEngine.Color(1f, 0f, 1f) };
		[HideInInspector]
		public UnityEngine.Color CurrentTierColor = new UnityEngine.Color();
		[HideInInspector]
		public UnityEngine.Color CurrentTierColorEff = new UnityEngine.Color();
		[HideInInspector]
		public UnityEngine.Color CurrentTierColorDark = new UnityEngine.Color();
		[HideInInspector]
		public UnityEngine.Color CurrentTierColorFont = new UnityEngine.Color();
		[HideInInspector]
		public UnityEngine.Color CurrentTierColorGlow = new UnityEngine.Color();
		/// <summary>
		/// The three card objects are rebuilt in Collect.
		/// </summary>
		public IngameCardObject CardFront;
		public IngameCardObject CardRear;
		public IngameCardObject CardTemp;
		public UIAtlas CardAtlas;
		[HideInInspector]
		public FastArray<UIAtlas.Sprite> CardAtlasSprites;
		[HideInInspector]
		public FastArray<UIAtlas.Sprite> TierAtlasSprites;
		[HideInInspector]
		public FastArray<UIAtlas.Sprite> SignAtlasSprites;
		[HideInInspector]
		public UIAtlas.Sprite[] CardStarSprites;
		/// <summary>
		/// Only the bar at card tier + 1 is left active by SetCardTierColor.
		/// </summary>
		public UICache[] BottomBars;
		public UICache BottomBarEff;
		public UISpriteColor BottomBarEffColor;
		public UICache TrackGlowL;
		public UICache TrackGlowR;

		//
		// FPS
		//------------------------------------------------------------------------
		[Serializable, SerializeField]
		public sealed class FPSUtil
		{
			public UINumber High;
			public UINumber Low;
			/// <summary>
			/// Splits a value into its integer part and two truncated decimal digits; 42.5 gives
			/// High 42 and Low 50.
			/// </summary>
			public void Set(float v)
			{
				uint h = (uint)v;
				uint l = (uint)((v - (float)h) * 100);
				High.Value = h;
				Low.Value = l;
			}
		}
		public FPSUtil Fps;
		public FPSUtil FpsMax;
		public FPSUtil FpsMin;
		public FPSUtil FpsAve;
		public UICache FpsBase;
		// Dbg
		public static readonly Color DarkGray = new Color(0.2f, 0.2f, 0.2f, 0.25f);
		/// <summary>
		/// Normal long-line colour: white at alpha 0.2.
		/// </summary>
		public static readonly Color White = new Color(1.0f, 1.0f, 1.0f, 0.2f);

		//
		// second
		//------------------------------------------------------------------------
		public bool IsMissShakeAnimPlaying {
			get {
				return 0.0f < MissShakeAnimSecRemain;
			}
		}

		/// <summary>
		/// With force, or with no action object, the gauge jumps straight to the value and the
		/// action is snapped to match. Otherwise the action starts an animated move from Time.time,
		/// and when Play reports false the gauge takes the action's current value at once.
		/// </summary>
		public static void SetGauge(UIFrameAnimationGauge gauge, UIGaugeNormalizedAction gaugeAction, float value, bool force)
		{
			if (force || !gaugeAction) {
				gauge.Value = value;
				if (gaugeAction) {
					gaugeAction.Set(value);
				}
				return;
			}
			// 통상 궤도
			float now = Time.time;
			if (!gaugeAction.Play(value, now)) {
				gauge.Value = gaugeAction.Value;
			}
		}
		/// <summary>
		/// Advances a running action and copies its value into the gauge; gauge.Animate is called
		/// every time, even when the action is stopped or absent.
		/// </summary>
		public static void UpdateGauge(UIFrameAnimationGauge gauge, UIGaugeNormalizedAction gaugeAction)
		{
			if (null != gaugeAction && UIGaugeNormalizedAction.ACTION_STATE.Stop != gaugeAction.State) {
				gaugeAction.Update_( Time.time );
				gauge.Value = gaugeAction.Value;
			}
			gauge.Animate();
		}

		/// <summary>
		/// 초기화 시에 비활성화된 오브젝트를 비활성인채로 렌더링에 사용할 수 있게 합니다.
		/// 초기화 이후에 비활성화된 오브젝트를 비활성화된채로 렌더링에 사용하면 작동하지 않거나 에러가 나곤 합니다.
		/// </summary>
		void Awake()
		{
			// A disabled component skips every step of setup here.
			if (!enabled) return;
			//
			Collect();
			//
			for (var i = 0; i < Guides.Length; i++)
				Guides[i].sprite.alpha = 0;
			//
			GuideSprite = this.ObjectAtlas.GetSprite( "note_guide 01" );
			//
			CardStarSprites = new UIAtlas.Sprite[5];
			CardStarSprites[0] = CardAtlas.GetSprite( "Small_C" );
			CardStarSprites[1] = CardAtlas.GetSprite( "Small_B" );
			CardStarSprites[2] = CardAtlas.GetSprite( "Small_A" );
			CardStarSprites[3] = CardAtlas.GetSprite( "Small_S" );
			CardStarSprites[4] = CardAtlas.GetSprite( "star_royal" );
			//
			TouchTrackOutAnimState = new AnimationState[TouchTracks.Length];
			for (var i = 0; i < TouchTrackOutAnimState.Length; i++) {
				// States are found by the clip's name on each touch track's own animation, so
				// every track must hold TouchTrackOut.
				TouchTrackOutAnimState[i] = TouchTracks[i].animation[ TouchTrackOut.name ];
				TouchTrackOutAnimState[i].speed = 10f;
			}
			TouchTrackSprites = new FastArray<UIAtlas.Sprite>(TouchTrackSprNames.Length);
			for (var i = 0; i < TouchTrackSprNames.Length; i++) {
				TouchTrackSprites.Add( TouchTrackAtlas.GetSprite( TouchTrackSprNames[i] ) );
			}
			SideBallSprites = new FastArray<UIAtlas.Sprite>(SideBallSprNames.Length);
			for (var i = 0; i < SideBallSprNames.Length; i++) {
				SideBallSprites.Add( SideBallAtlas.GetSprite( SideBallSprNames[i] ) );
			}
			//
			if (null != TopRaveTextLoopAnim) {
				TopRaveTextLoopAnimState = TopRaveTextLoopAnim[ TopRaveTextLoopAnim.clip.name ];
			}
			// Requires TopRaveBonusBase to have animations named after both the appear and
			// disappear clips.
			HudBase.gameObject.SetActive(IngameView.EnableHud);

            //Appear와 Disappear의 애니메이션 State 를 취득한다.
            TopRaveBonusAppearState = TopRaveBonusBase.animation[TopRaveBonusAppear.name];
            TopRaveBonusDisappearState = TopRaveBonusBase.animation[TopRaveBonusDisappear.name];


			//
			JudgeCardFxAnimState = new AnimationState[JudgeCardFxAnim.Length];
			for (int i = 0, im = JudgeCardFxAnim.Length; i < im; ++i) {
				var anim = JudgeCardFxAnim[i];
				JudgeCardFxAnimState[i] = JudgeCardFxBase.animation[ anim.name ];
			}

			//
			UINumber[] widgetsNum = GetComponentsInChildren<UINumber>(true);
			for (int i = 0, im = widgetsNum.Length; i < im; ++i) {
				if (null != widgetsNum[i]) {
					if (!widgetsNum[i].IsInit) {
						widgetsNum[i].Init();
					}
				}
			}
			//
			UIPanel[] widgetsPanel = GetComponentsInChildren<UIPanel>(true);
			for (int i = 0, im = widgetsPanel.Length; i < im; ++i) {
				if (null != widgetsPanel[i]) {
					widgetsPanel[i].Refresh();
				}
			}
			//
			UISpriteColor[] widgetsSpriteColor = GetComponentsInChildren<UISpriteColor>(true);
			for (int i = 0, im = widgetsSpriteColor.Length; i < im; ++i) {
				if (null != widgetsSpriteColor[i] && !widgetsSpriteColor[i].IsInited) {
					widgetsSpriteColor[i].Init();
				}
			}
			//
			UISpriteColorGroup[] widgetsSpriteColorGroup = GetComponentsInChildren<UISpriteColorGroup>(true);
			for (int i = 0, im = widgetsSpriteColorGroup.Length; i < im; ++i) {
				if (null != widgetsSpriteColorGroup[i] && !widgetsSpriteColorGroup[i].IsInited) {
					widgetsSpriteColorGroup[i].Init();
				}
			}
			//
			UISpriteFrame[] widgetsSpriteFrames = GetComponentsInChildren<UISpriteFrame>(true);
			for (int i = 0, im = widgetsSpriteFrames.Length; i < im; ++i) {
				if (null != widgetsSpriteFrames[i] && !widgetsSpriteFrames[i].IsInited) {
					widgetsSpriteFrames[i].Init();
				}
			}
			//
			System.GC.Collect();
		}

		/// <summary>
		/// Rebuilds each cached widget; the bool chooses its starting visibility. Bottom bars,
		/// sides, side balls and the fever background and text start visible; effects, judgements,
		/// guides and the mission and bonus texts start hidden. CardBase passes whether its
		/// gameObject exists, using Unity's object-to-bool conversion.
		/// </summary>
		private void Collect()
		{
			//
			RebuildArr(NoteCoolbombs, false);
			RebuildArr(SpecialNoteCoolBombs, false);
			TargetBarAnimObj.Rebuild( TargetBarAnimObj.gameObject, false );
			for (int i = 0, im = Judges.Length; i < im; ++i) {
				Judges[i].Text.Rebuild( Judges[i].Text.gameObject, false );
				// Judgements without a Combo object are allowed; only those with one are rebuilt.
				if (null != Judges[i].Combo.gameObject)
					Judges[i].Combo.Rebuild( Judges[i].Combo.gameObject, false );
			}
			SpecialNoteSpeech.Rebuild( false );
			SpecialArtist.Rebuild( SpecialArtist.gameObject, false );
			for (int i = 0; i < JudgeCardFxs.Length; ++i) {
				JudgeCardFxs[i].Rebuild(JudgeCardFxs[i].gameObject, false);
			}
			JudgeCardFxBase.Rebuild(JudgeCardFxBase.gameObject, false);
			RebuildArr(TouchTracks, false);
			foreach (var i in BottomBars)
				i.Rebuild(i.gameObject, true);
			BottomBarEff.Rebuild( BottomBarEff.gameObject, true );
			RebuildArr(Sides, true);
			RebuildArr(SideEffs, true);
			SideBallLeft.Rebuild( SideBallLeft.gameObject, true );
			SideBallRight.Rebuild( SideBallRight.gameObject, true );
			SideBallLeftTrans.Rebuild( SideBallLeftTrans.gameObject, false );
			SideBallRightTrans.Rebuild( SideBallRightTrans.gameObject, false );
			//
			RebuildArr(Guides, false);
			GaugeSiren.Rebuild( false );
			var _CardBonus = CardBonus;
			_CardBonus.Obj.Rebuild( false );

            //미션 텍스트 초기화
            if (null != TopMissionBase.gameObject)
            {
                TopMissionBase.Rebuild(TopMissionBase.gameObject, false);
            }
            //레이브 Bonus의 텍스트 초기화
            if (null != TopRaveBonusBase.gameObject)
            {
                TopRaveBonusBase.Rebuild(TopRaveBonusBase.gameObject, false);
            }
            if (null != TopRaveBonusEffect.gameObject)
            {
                TopRaveBonusEffect.Rebuild(TopRaveBonusEffect.gameObject, true);
            }
			
			// fever
			FeverBg.Rebuild( true );
			FeverText.Rebuild( true );
			CardBase.Rebuild( (bool)CardBase.gameObject );
			CardFront.Rebuild();
			CardRear.Rebuild();
			CardTemp.Rebuild();
		}
		/// <summary>
		/// 노트를 건드려서 곡을 연주할 수 있도록 준비합니다.
		/// </summary>
		public void Clear()
		{
			//
			for (int i = 0, im = FeverFxs.Length; i < im; ++i) {
				// The first fever effect is initialised with 1 and all others with 0.
				FeverFxs[i].Init(this, ((0 == i)? 1f: 0f));
			}
			//
			HideArr(NoteCoolbombs, true);
			HideArr(SpecialNoteCoolBombs, true);
			TargetBarAnimObj.AnimationPlayAndShow( false, true );
			for (int i = 0, im = Judges.Length; i < im; ++i) {
				Judges[i].Text.AnimationPlayAndShow( false, true );
				if (null != Judges[i].Combo.gameObject)
					Judges[i].Combo.AnimationPlayAndShow( false, true );
			}
			SpecialNoteSpeech.AnimationPlayAndShow( false, true );
			SpecialArtist.gameObject.SetActive(false);
			for (int i = 0; i < JudgeCardFxs.Length; ++i) {
				JudgeCardFxs[i].gameObject.SetActive(false);
			}
			JudgeCardFxBase.AnimationPlayAndShow(false, true);
			HideArr(TouchTracks, true);
			// Guides are only deactivated, not animated, and their alpha is reset so
			// RenderNoteGuide can raise it again from zero.
			HideArr(Guides, false);
			for (int i = 0; i < Guides.Length; i++)
				Guides[i].sprite.alpha = 0;
			if (null != TopScore) TopScore.Value = 0;
			if (null != TopRaveBonus) TopRaveBonus.Value = 0;
			// Resets fever effects to their starting level and snaps the gauges before the song.
			RenderFeverAndLifeGaugeFirst();
			if (null != TopScoreRaveBonusBase.gameObject)
				TopScoreRaveBonusBase.AnimationPlayAndShow(false, true);
			MainPanel.Refresh();

			// Stops the card-change animation if it is still running from a previous play.
			if(!IsPlayCardChangeEnd()) {
				StopCardChange();
			}
		}
		#region Pseudo Card change
		#region Special note
		/// <summary>
		/// Writes twelve frame names for one special-note slot into NoteBatchSprite.SpriteNames;
		/// e.g. StartIndex 40 fills entries 40 to 51. The names only take effect after
		/// ApplySpecialNoteAnimations.
		/// </summary>
		public void SetupSpecialNoteAnimations(int slot,
					string f0, string f1, string f2,
					string f3, string f4, string f5,
					string f6, string f7, string f8,
					string f9, string f10, string f11)
		{
			var r = SpecialNoteResources[slot];
			string[] names = NoteBatchSprite.SpriteNames;
			names[r.StartIndex +  0] = f0;
			names[r.StartIndex +  1] = f1;
			names[r.StartIndex +  2] = f2;
			names[r.StartIndex +  3] = f3;
			names[r.StartIndex +  4] = f4;
			names[r.StartIndex +  5] = f5;
			names[r.StartIndex +  6] = f6;
			names[r.StartIndex +  7] = f7;
			names[r.StartIndex +  8] = f8;
			names[r.StartIndex +  9] = f9;
			names[r.StartIndex + 10] = f10;
			names[r.StartIndex + 11] = f11;
		}
		/// <summary>
		/// Call after every SetupSpecialNoteAnimations batch so the batch sprite re-reads its
		/// edited name list.
		/// </summary>
		public void ApplySpecialNoteAnimations() {
			this.NoteBatchSprite.ChangeSpriteNames();
		}
		#endregion
		#endregion
		#region Render

		#region Start
		/// <summary>
		/// if render ready.
		/// </summary>
		public bool IsStarted {
			get; private set;
		}
		/// <summary>
		/// 외부 요인으로 인한 렌더링의 악화를 피하기 위해서 Start의 직후에 렌더링을 시작한다.
		/// 이것으로 기동 직후에 렌더링이 한 번 느려지는 경우가 있는 문제가 상당히 개선된다.
		/// </summary>
		void Start()
		{
			// Refreshes the panel once right after Start so the first drawn frame does not stall
			// later.
			MainPanel.Refresh();
			IsStarted = true;
		}
		#endregion
		#region Notes

		/// <summary>
		/// Pos01 grows as the view top passes the note: with viewTopTickReal 1000, tick 400 and
		/// duration 800 it is 0.75, and a note at the view top is 0. The calibrated copies use
		/// TickCali and feed only the touch rectangle, while the uncalibrated ones feed the drawn
		/// position, size and Rect2d.
		/// </summary>
		public void UpdateNotePosition(Note note, float viewTopTickReal, int viewDuration)
		{
			// Position
			note.Pos01 = (viewTopTickReal - note.Tick) / (float)viewDuration;
			note.PosCali01 = (viewTopTickReal - note.TickCali) / (float)viewDuration;
			note.PosAccel01 = Perspective2dSetting.ToAcceleration(note.Pos01);
			note.PosCaliAccel01 = Perspective2dSetting.ToAcceleration(note.PosCali01);
			note.Pos2d = Perspective2dSetting.SampleTopToBottomCen(note.ChannelId, note.PosAccel01);
			note.PosCali2d = Perspective2dSetting.SampleTopToBottomCen(note.ChannelId, note.PosCaliAccel01);
			// Scale
			note.Size2d = NoteScaleMaximum * note.PosAccel01;
			// Plain notes and long starts draw at Size2d; long middles and ends use
			// LongNoteScaleMaximum instead.
			note.RenderSize2d = (!note.IsLongNote || note.IsLongStart)? note.Size2d: (LongNoteScaleMaximum * note.PosAccel01).xy();
			// Rect
			var hx = note.Size2d.x * 0.5f;
			var hy = note.Size2d.y * 0.5f;
			note.Rect2d = new Rect(note.Pos2d.x - hx, note.Pos2d.y - hy, note.Size2d.x, note.Size2d.y);
			// Rect for Touch
			var tsize2d = NoteScaleMaximum * note.PosCaliAccel01;
			// + 판별 한계 길이가 이상하게 고무줄같이 보이던 것을 조정한다.
			if (note.IsLongEnd) {
				tsize2d.x *= 1.1f;
				tsize2d.y *= 2.5f;
				hx = tsize2d.x * 0.5f;
				hy = tsize2d.y * 0.5f;
			}
			else if (note.IsLongMiddle) {
				tsize2d.x *= 1.1f;
				tsize2d.y *= 2.5f;
				hx = tsize2d.x * 0.5f;
				hy = tsize2d.y * 0.5f;
			}
			else {
				tsize2d.x *= 1.1f;
				tsize2d.y *= 2.0f;
				hx = tsize2d.x * 0.5f;
				hy = tsize2d.y * 0.5f;
			}
			// - 판별 한계 길이가 이상하게 고무줄같이 보이던 것을 조정한다.
			note.TouchSize2d = tsize2d;
			note.TouchRect2d = new Rect( note.PosCali2d.x - hx, note.PosCali2d.y - hy, note.TouchSize2d.x, note.TouchSize2d.y );
		}
		/// <summary>
		/// called by Update
		/// </summary>
		public void RenderNote(Note note, double beat01)
		{
			// Notes whose Pos01 is still below NoteCutOut are not drawn at all.
			if (NoteCutOut > note.Pos01) {
				return;
			}
			// Sprite
			var depth = 20000000 - note.Id * 100;
			int baseIndex;
			if (!note.IsSpecial) {
				if (note.IsLongNote) {
					baseIndex = note.IsLongStart? FeverFxSelected.LongStartIndex: FeverFxSelected.LongNoteIndex;
				}
				else {
					baseIndex = FeverFxSelected.NoteIndex;
				}
			}
			else {
				// Special notes take their frames from the slot's range instead of the fever
				// effect's note indices.
				baseIndex = SpecialNoteResources[note.SpecialType].StartIndex;
			}
			// Picks one of twelve frames by beat; 11.99 keeps beat01 of 1 on frame 11, and beat01
			// 0.5 gives (int)5.995 = 5.
			var index = baseIndex + (int)(11.99f * beat01);
			var size = note.RenderSize2d;
			var sprite = (UIBatchSprite.DefaultSpriteCache)NoteBatchSprite.RenderSprite(depth);
			sprite.UpdatePosition(note.Pos2d, size, NoteBatchSprite.SpriteDefaultPivot);
			// UVs are recomputed only when the frame index changed since the sprite's last use.
			if (sprite.sprIdx != index) {
				sprite.UpdateUV(NoteBatchSprite, index);
			}
			// 놓친 롱 노트는 어둡게 표시한다.
			var isMissed = note.IsLongNote && note.LongInfo.IsMiss &&
				(IngameView.JUDGEMENT.Miss == note.Judge || IngameView.JUDGEMENT.None == note.Judge);
			sprite.color = isMissed? DarkGray: Color.white;
		}
		#region Lines
		/// <summary>
		/// + kind.5
		/// called by Update
		/// </summary>
		public void RenderLongLine(Note note, Note next, double beat01, bool isMissState)
		{
			// Lines of notes still above LineCutOut are not drawn, mirroring RenderNote.
			if (LineCutOut > note.Pos01) {
				return;
			}
			// Line
			var sprConst = 10000000 - note.Id * 100;
			var nextView = next.IsView;
			var a = note.Pos2d;
			// When the next note is out of view the line runs to the track top with a fixed
			// half-width of 0.5.
			var b = nextView? next.Pos2d: Perspective2dSetting.TopPos;
			var nrm = (b - a).normalized;
			var ah = note.Size2d.y * LineHeightScale * 0.5f;
			var bh = nextView? next.Size2d.y * LineHeightScale * 0.5f: 0.5f;
			// The direction scaled by each end's half-height; swapping its components below gives
			// a sideways offset at each end.
			var anrm = (Vector2)(nrm * ah);
			var bnrm = (Vector2)(nrm * bh);
			var line = (UIBatchPolySprite.PolyCache)LineBatchPolySprite.RenderSprite(sprConst);
			// - 메인
			//
			float me1 = 1.04f;
			//
			float bx2n = bnrm.y * me1;
			line.pos[0].x = b.x + bx2n;
			line.pos[4].x = b.x + bx2n + 1;
			line.pos[8].x = b.x + bx2n + 2;
			line.pos[8].y = line.pos[4].y = line.pos[0].y = b.y - bnrm.x;
			line.pos[1].x = b.x - bx2n;
			line.pos[5].x = b.x - bx2n - 1; bx2n += 2;
			line.pos[9].x = b.x - bx2n;
			line.pos[9].y = line.pos[5].y = line.pos[1].y = b.y + bnrm.x;
			//
			float ax2n = anrm.y * me1;
			line.pos[2].x = a.x - ax2n;
			line.pos[6].x = a.x - ax2n - 1;
			line.pos[10].x = a.x - ax2n - 2;
			line.pos[10].y = line.pos[6].y = line.pos[2].y = a.y + anrm.x;
			line.pos[3].x = a.x + ax2n;
			line.pos[7].x = a.x + ax2n + 1; ax2n += 1;
			line.pos[11].x = a.x + ax2n + 1;
			line.pos[11].y = line.pos[7].y = line.pos[3].y = a.y - anrm.x;

			// fever.
			var index = FeverFxSelected.LongLineIndex;
			var uv = LineBatchPolySprite.UVSets[index].UV;
			line.uv[0].x = uv.xMax;
			line.uv[0].y = uv.yMin;
			line.uv[1].x = uv.xMax;
			line.uv[1].y = uv.yMax;
			line.uv[2].x = uv.xMin;
			line.uv[2].y = uv.yMax;
			line.uv[3].x = uv.xMin;
			line.uv[3].y = uv.yMin;
			uv = LineBatchPolySprite.UVSets[index + 1].UV;
			line.uv[4].x = uv.xMax;
			line.uv[4].y = uv.yMin;
			line.uv[5].x = uv.xMax;
			line.uv[5].y = uv.yMax;
			line.uv[6].x = uv.xMin;
			line.uv[6].y = uv.yMax;
			line.uv[7].x = uv.xMin;
			line.uv[7].y = uv.yMin;
			uv = LineBatchPolySprite.UVSets[index + 2].UV;
			line.uv[8].x = uv.xMax;
			line.uv[8].y = uv.yMin;
			line.uv[9].x = uv.xMax;
			line.uv[9].y = uv.yMax;
			line.uv[10].x = uv.xMin;
			line.uv[10].y = uv.yMax;
			line.uv[11].x = uv.xMin;
			line.uv[11].y = uv.yMin;
			line.start = 0;
			// Draws the three quads built above.
			line.count = 3;
			line.color = isMissState? DarkGray: White;
		}
		#endregion
		#region Others
		/// <summary>
		/// called by Update
		/// </summary>
		public void RenderNoteGuide(Note note)
		{
			// No guide work happens for notes below the start of the alpha ramp.
			if (GUIDE_ALPHA_START > note.PosAccel01) {
				return;
			}
			//
			var alpha = 0f;
			// Past the bottom (above 1) alpha stays 0, which hides the guide in the else branch.
			if (note.PosAccel01 <= 1f) {
				var rate = (Mathf.Min(note.PosAccel01, GUIDE_ALPHA_LAST) - GUIDE_ALPHA_START) / GUIDE_ALPHA_LENTH;
				alpha = Mathf.Lerp(0f, 1f, rate);
			}
			var guide = Guides[note.ChannelId];
			if (0 < alpha) {
				guide.gameObject.SetActive(true);
				// Alpha only rises within a channel, so the nearest of several notes in the same
				// channel sets the brightness until Clear or HideNoteGuide resets it.
				if (guide.sprite.alpha < alpha) {
					guide.sprite.alpha = alpha;
					if (guide.sprite.sprite != GuideSprite) {
						guide.sprite.sprite = GuideSprite;
					}
				}
			}
			else {
				guide.gameObject.SetActive(false);
				guide.sprite.alpha = 0;
			}
		}
		public void HideNoteGuide(Note note)
		{
			var guide = Guides[note.ChannelId];
			guide.sprite.alpha = 0;
			guide.gameObject.SetActive(false);
		}
		#endregion
		#region others
		public void RenderCoolbomb(Note note, bool isFirst)
		{
			// Only judgement values above zero trigger a bomb; long notes fire only on their first
			// hit, special notes use their own bombs.
			if (0 < (int)note.Judge) {
				if (note.IsLongNote) {
					if (isFirst) {
						NoteCoolbombs[note.ChannelId].AnimationPlayAndShow( true, true );
					}
				}
				else if (!note.IsSpecial) {
					NoteCoolbombs[note.ChannelId].AnimationPlayAndShow( true, true );
				}
				else {
					SpecialNoteCoolBombs[note.ChannelId].AnimationPlayAndShow( true, true );
				}
			}
		}
		public void RenderLongCoolbomb(bool on, int l, int r)
		{
			if (TargetBarAnimObj.animation.isPlaying != on) {
				TargetBarAnimObj.AnimationPlayAndShow( on, true );
			}
			RenderLongCoolbombTouch(l);
			RenderLongCoolbombTouch(r);
		}
		/// <summary>
		/// Channel -1 means no touch on that side; otherwise the bomb restarts when stopped or more
		/// than 30 percent through, so held long notes keep it flickering.
		/// </summary>
		private void RenderLongCoolbombTouch(int channelId)
		{
			if (channelId == -1) {
				return;
			}
			var bomb = NoteCoolbombs[channelId];
			if (!bomb.animation.isPlaying || GUIDE_ALPHA_START < bomb.defaultAnimState.normalizedTime) {
				bomb.AnimationPlayAndShow( true, true );
			}
		}
		/// <summary>
		/// Hides every judgement, then shows the one indexed by the judgement value, so Judges
		/// needs an entry for each value used.
		/// </summary>
		public void RenderJudgement(Note note, uint combo, bool isFirst)
		{
			if (note.Judge == IngameView.JUDGEMENT.None) {
				return;
			}
			// 판정의 이펙트를 비활성화한다. 애니메이션을 완전히 정지한 것은 단지 비활성인 경우 첫 번째 프레임에 편차가 있어 보여서
			for (int i = 0, im = Judges.Length; i < im; ++i) {
				Judges[i].Text.AnimationPlayAndShow( false, true );
				if (null != Judges[i].Combo.gameObject)
					Judges[i].Combo.AnimationPlayAndShow( false, true );
			}
			// 판정의 이펙트를 활성으로 만든다.
			var judge = Judges[(int)note.Judge];
			judge.Text.AnimationPlayAndShow( true, true );
			// 판정에 숫자로 COMBO를 표시한다.
			if (null != judge.Combo.gameObject) {
				judge.Combo.AnimationPlayAndShow( true, true );
				judge.ComboNum.Value = combo;
				if (IngameView.JUDGEMENT.SuperPerfect == note.Judge) {
					// The shared combo number follows only SuperPerfect judgements.
					ComboSuperNum.Value = combo;
				}
			}
			// Miss hides the card effect and returns before the special-note and card effects.
			if (IngameView.JUDGEMENT.Miss == note.Judge) {
				JudgeCardFxBase.AnimationPlayAndShow(false, true);
				return;
			}
			//
			if (note.IsSpecial) {
				SpecialArtist.sprite.sprite = SpecialArtistSprites[note.SpecialType];
				SpecialNoteSpeech.AnimationPlayAndShow( true, true );
			}
			//
			if (isFirst) {
				// The card effect plays only while the front card's parent has an x scale of
				// exactly 1.
				if (1f == CardFront.Parent.transform.localScale.x) {
					// Tier + 1 picks both the effect object and its animation clip; all other
					// effect objects are deactivated.
					var index = IngameView.CurrentCardTier + 1;
					var judgeCardFx = JudgeCardFxs[index];
					judgeCardFx.gameObject.SetActive(true);
					for (int i = 0; i < JudgeCardFxs.Length; ++i) {
						if (JudgeCardFxs[i].gameObject != judgeCardFx.gameObject) {
							JudgeCardFxs[i].gameObject.SetActive(false);
						}
					}
					JudgeCardFxBase.ChangeAnimByClipAndState(JudgeCardFxAnim[index], JudgeCardFxAnimState[index]);
					JudgeCardFxBase.AnimationPlayAndShow(true, true);
				}
			}
		}
		public void RenderCardBonus(Note note, uint cardBonus)
		{
            //취득 점수 표시할 오브젝트를 호출한다.
            var o = CardBonus;
            o.Num.Value = cardBonus;
			// Tints the number with the font colour set by SetCardTierColor.
			o.Color.ForceUpdate(CurrentTierColorFont);
			o.Obj.AnimationPlayAndShow(true, true);
		}
		public void RenderTopView(int score)
		{
			// Uses Unity object truthiness; starts a tween from the currently displayed value, so
			// a new score mid-tween continues from where the display is.
			if (!!TopScore) {
				TopScoreAnimStart = Time.time;
				TopScoreOrigin = (int)TopScore.Value;
				TopScoreTarget = score;
				TopScoreAnim = true;
			}
		}

		/// <summary>
		/// 완 주행 화면을 재생합니다.
		/// </summary>
		public void PlayRaveComplete(int raveBonus)
		{
			// Negative bonuses are shown as 0.
			var bonusn = (uint)((0 < raveBonus)? raveBonus: 0);
			if (null != TopScoreBase.gameObject) {
				TopScoreBase.animation.ForcePlay( true );
			}
			if (null != TopScoreRaveBonusBase.gameObject) {
				TopScoreRaveBonusBase.AnimationPlayAndShow( true, true );
				if (null != TopScoreRaveBonus) {
					TopScoreRaveBonus.Value = bonusn;
				}
			}
		}

		/// <summary>
		/// 아래쪽 구슬 전구와 그 광채를 움직입니다.
		/// </summary>
		public void RenderSide(float beat01)
		{
			// タイミングバー
			for (int i = 0, im = Sides.Length; i < im; ++i) {
				// Animations are scrubbed to the beat position rather than played, keeping all
				// sides in sync with beat01.
				Sides[i].defaultAnimState.normalizedTime = beat01;
			}
			for (int i = 0, im = SideEffs.Length; i < im; ++i) {
				SideEffs[i].defaultAnimState.normalizedTime = beat01;
			}
			SideBallLeft.defaultAnimState.normalizedTime = beat01;
			SideBallRight.defaultAnimState.normalizedTime = beat01;
			//
			if (!SideBallLeftTrans.gameObject.activeSelf) {
				SideBallLeftTrans.gameObject.SetActive(true);
			}
			if (!SideBallRightTrans.gameObject.activeSelf) {
				SideBallRightTrans.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// fever
		/// </summary>
		public void RenderFeverAndLifeGauge(int feverLevel, float gaugeValue, bool force)
		{
			// レベル変更
			if (feverLevel != FeverLevel || FeverFxSelected == null) {
				// fever.
				#region detail
				if (feverLevel < FeverLevel) {
					// Going down hides levels from the old one down to one above the new; 3 to 1
					// hides levels 3 and 2.
					for (int i = FeverLevel; feverLevel < i; --i) {
						FeverFxs[i].Hide(force? 0: FeverFadeOutTime);
					}
				}
				else {
					// Going up focuses and raises each level from the old one to one below the
					// new; 1 to 3 raises levels 1 and 2, then the new level gets focus below.
					for (int i = FeverLevel; i < feverLevel; ++i) {
						if (!FeverFxs[i].IsFocused) {
							FeverFxs[i].SetFocus(this, 0);
						}
						FeverFxs[i].Up(force? 0: FeverFadeOutTime);
					}
				}
				//スーパーゴーゴーファイヤーのときのみスコア表示
				if (2 <= feverLevel) {
					ShowTopRaveBonus();
				}
				else {
					HideTopRaveBonus(false);
				}
				#endregion
				FeverLevel = feverLevel;
				FeverFxSelected = FeverFxs[feverLevel];
				FeverFxSelected.SetFocus(this, force? 0: FeverFadeInTime);
				// Every touch track's sprite must be a UIPolySprite, since the cast is needed to
				// refresh its UVs.
				foreach (var i in TouchTracks) {
					i.sprite.sprite = TouchTrackSprites[feverLevel];
					var sprite = (UIPolySprite)i.sprite;
					sprite.SetUV();
				}
			}
			// gauge
			SetGauge( FeverFxSelected.Gauge, FeverFxSelected.GaugeAction, gaugeValue, force );
			// At level 0 the erase-back layer follows the gauge; at higher levels it is forced to
			// full unless already at 1.
			if (0 == feverLevel) {
				SetGauge(LifeGaugeEraseBack, LifeGaugeEraseBackAction, gaugeValue, force);
			}
			else if (1f > LifeGaugeEraseBack.Value || 1f > LifeGaugeEraseBackAction.Value) {
				SetGauge(LifeGaugeEraseBack, LifeGaugeEraseBackAction, 1, true);
			}
			//
			RenderGaugeSiren(0.3334f > IngameView.CurrentLifeGaugeNormalized);
		}
		/// <summary>
		/// Hides every level from 1 upward, then forces level 1 with an empty gauge and raises
		/// level 0, so play starts with levels 0 and 1 in place and the rave bonus hidden at once.
		/// </summary>
		public void RenderFeverAndLifeGaugeFirst()
		{
			for (int i = 1, im = FeverFxs.Length; i < im; ++i) {
				FeverFxs[i].Hide(0);
			}
			RenderFeverAndLifeGauge(1, 0, true);
			FeverFxs[0].Up(0);
			FeverFxs[1].SetFocus(this, 0);
			//最初はVOCALモードのため、スコアを表示しない
			HideTopRaveBonus(true);
		}
		public void CheckVisible(UICache co)
		{
			co.AnimationAutoHide();
		}
		/// <summary>
		/// called by Collect
		/// </summary>
		public void RebuildArr(UICache[] arr, bool visible)
		{
			// Throws on a null array; Collect only passes inspector-assigned arrays.
			for (int i = 0, im = arr.Length; i < im; ++i) {
				arr[i].Rebuild( visible );
			}
		}
		/// <summary>
		/// called by Clear
		/// </summary>
		public void HideArr(UICache[] arr, bool isAnimation)
		{
			// With isAnimation the elements are stopped through their animation, otherwise just
			// deactivated.
			for (int i = 0, im = arr.Length; i < im; ++i) {
				if (isAnimation) {
					arr[i].AnimationPlayAndShow( false, true );
				}
				else {
					arr[i].gameObject.SetActive(false);
				}
			}
		}
		#endregion
		#endregion

		#region RenderBegin <-> RenderEnd
		/// <summary>
		/// Set by BeginRender and cleared in LateUpdate, which only processes particles after a
		/// BeginRender.
		/// </summary>
		private bool IsBeginRender;
		/// <summary>
		/// Update()에서 렌더링 처리를 하는 경우의 시작, 종료 처리
		/// RenderBegin
		/// RenderEnd
		/// </summary>
		public void BeginRender()
		{
			// Opens the note, line and particle batches; particle batches open for the selected
			// fever effect and for any other effect still fading, matching what LateUpdate closes.
			IsBeginRender = true;
			NoteBatchSorter.BeginUpdate();
			NoteBatchSprite.BeginUpdate();
			LineBatchPolySprite.BeginUpdate();
			if (IngameView.EnableRaveParticle) {
				ParticleBatchSorter.BeginUpdate();
				if (null != FeverFxSelected.Particle) {
					FeverFxSelected.Particle.PolySprite.BeginUpdate();
				}
				for (int i = 0; i < FeverFxs.Length; ++i) {
					var fever = FeverFxs[i];
					if (fever.IsFade && fever != FeverFxSelected && null != fever.Particle) {
						fever.Particle.PolySprite.BeginUpdate();
					}
				}
			}
		}
		/// <summary>
		/// Update()での描画処理の開始・終了
		/// </summary>
		public void EndRender(IngameView.TrackInfo[] useChannels)
		{
			// track領域
			var renderingOrder = NoteBatchSorter.UpdateRenderingOrder();
			LineBatchPolySprite.EndUpdate(renderingOrder);
			NoteBatchSprite.EndUpdate(renderingOrder);
			NoteBatchSorter.EndUpdate();
			// - judge領域
			for (int i = 0, im = NoteCoolbombs.Length; i < im; ++i) {
				NoteCoolbombs[i].AnimationAutoHide();
			}
			for (int i = 0, im = SpecialNoteCoolBombs.Length; i < im; ++i) {
				SpecialNoteCoolBombs[i].AnimationAutoHide();
			}
			for (int i = 0, im = Judges.Length; i < im; ++i) {
				var judge = Judges[i];
				judge.Text.AnimationAutoHide();
			}
			JudgeCardFxBase.AnimationAutoHide();
			// Combo numbers hide only once the judgement texts at indices 1, 2 and 3 are all
			// inactive, so Judges needs at least four entries.
			if (!Judges[1].Text.gameObject.activeSelf && !Judges[2].Text.gameObject.activeSelf && !Judges[3].Text.gameObject.activeSelf) {
				for (int i = 0, im = Judges.Length; i < im; ++i) {
					var judge = Judges[i];
					if (null != judge.Combo.gameObject) {
						judge.Combo.AnimationPlayAndShow( false, true );
					}
				}
			}
			SpecialNoteSpeech.AnimationAutoHide();
			CardBonus.Obj.AnimationAutoHide();
			RenderTrack(useChannels);
			RenderGauges();
			RenderTopScores();
			RenderMissShake();
		}
		/// <summary>
		/// RenderEnd.calc
		/// </summary>
		private void RenderTrack(IngameView.TrackInfo[] useChannels)
		{
			// Channel i maps to TouchTracks[i]; idle, ended or lost tracks fade out, any other
			// active state forces the track fully lit.
			for (int i = 0, im = useChannels.Length; i < im; ++i) {
				var state = useChannels[i].State;
				// - track領域
				if (IngameView.TrackInfo.TRACK_STATE.None == state) {
					continue;
				}
				var touchTrack = TouchTracks[i];
				if (IngameView.TrackInfo.TRACK_STATE.Idle == state || IngameView.TrackInfo.TRACK_STATE.End == state || IngameView.TrackInfo.TRACK_STATE.Lost == state) {
					if (touchTrack.gameObject.activeSelf) {
						// A track still at full alpha starts its fade-out animation; one already
						// fading is hidden when its animation ends.
						if (1f == touchTrack.sprite.alpha) {
							touchTrack.AnimationPlayAndShow( true, true );
						}
						else {
							touchTrack.AnimationAutoHide();
						}
					}
				}
				else if (!touchTrack.gameObject.activeSelf || 1f != touchTrack.sprite.alpha) {
					touchTrack.animation.ForceStop( false );
					touchTrack.gameObject.SetActive(true);
					touchTrack.sprite.alpha = 1;
				}
			}
		}
		/// <summary>
		/// RenderEnd
		/// </summary>
		private void RenderGauges()
		{
			// Gauges for levels 0 up to the current level are animated; higher levels are left
			// alone.
			var q = FeverLevel + 1;
			for (int i = 0; i < q; ++i) {
				UpdateGauge( FeverFxs[i].Gauge, FeverFxs[i].GaugeAction );
			}
			UpdateGauge( LifeGaugeEraseBack, LifeGaugeEraseBackAction );
		}
		private void RenderTopScores()
		{
			// 버프 스코어 애니메이션
			if (TopScoreAnim) {
				// Linear tween: origin 1000, target 2000, 0.1 s elapsed over 0.25 s gives t0 0.4
				// and 1400; it stops once t0 reaches 1.
				var delay = Time.time - TopScoreAnimStart;
				var t = delay / TopScoreAnimDelayTime;
				var t0 = Mathf.Clamp01(t);
				var n = (uint)(TopScoreOrigin + (TopScoreTarget - TopScoreOrigin) * t0);
				TopScore.Value = n;
				if (1 == t0) {
					TopScoreAnim = false;
				}
			}
		}
		/// <summary>
		/// Closes the particle batches opened in BeginRender, first for fading non-selected fever
		/// effects, then for the selected one, each taking a fresh rendering order from the
		/// particle sorter.
		/// </summary>
		private void LateUpdate()
		{
			if (!IsBeginRender) {
				return;
			}
			IsBeginRender = false;
			//
			for (int i = 0; i < FeverFxs.Length; ++i) {
				var fever = FeverFxs[i];
				if (fever.IsFade) {
					fever.Fade(this);
					if (IngameView.EnableRaveParticle && fever != FeverFxSelected && null != fever.Particle)
					{
						fever.Particle.UpdateParticles(Time.time, true);
						fever.Particle.RenderParticles();
						fever.Particle.PolySprite.EndUpdate(ParticleBatchSorter.UpdateRenderingOrder());
					}
				}
			}
			if (IngameView.EnableRaveParticle) {
				if (null != FeverFxSelected.Particle)
				{
					FeverFxSelected.Particle.UpdateParticles(Time.time, true);
					FeverFxSelected.Particle.RenderParticles();
					FeverFxSelected.Particle.PolySprite.EndUpdate(ParticleBatchSorter.UpdateRenderingOrder());
				}
				ParticleBatchSorter.EndUpdate();
			}
		}

		#endregion

        //TopRaveBonusBase(점수 보너스의 텍스트 부모)의 애니메이션 설정
        private void ShowTopRaveBonus()
        {
            if (null == TopRaveBonusBase.gameObject)
            {
                return;
            }

            // Plays the appear clip only on the hidden-to-shown transition, so repeated calls at
            // high levels do not restart it.
            if (!IsShowTopRaveBonus)
            {
				TopRaveBonusBase.ChangeAnimByClipAndState(TopRaveBonusAppear, TopRaveBonusAppearState);
				TopRaveBonusBase.AnimationPlayAndShow(true, true);
                IsShowTopRaveBonus = true;
            }
        }

        //TopRaveBonusBase(점수 보너스의 텍스트 부모)의 애니메이션 설정
		public void HideTopRaveBonus(bool force)
        {
            if (null == TopRaveBonusBase.gameObject)
            {
                return;
            }

			// Force deactivates at once even when the bonus was not shown; otherwise the disappear
			// clip plays only if it was shown.
			if (IsShowTopRaveBonus || force)
            {
                IsShowTopRaveBonus = false;
				if (force) {
					TopRaveBonusBase.gameObject.SetActive(false);
				}
				else {
					TopRaveBonusBase.ChangeAnimByClipAndState(TopRaveBonusDisappear, TopRaveBonusDisappearState);
					TopRaveBonusBase.AnimationPlayAndShow(true, true);
				}
            }
        }         

        //Super Gogo상태일 때 점수 보너스의 득점 표시 수치를 변경한다.
        public void SetTopRaveBonus(uint bonus)
        {
            // The effect replays on every update, restarting if already running.
            if (null == TopRaveBonus)
            {
                return;
            }

            //텍스트를 변경한다.
            TopRaveBonus.Value = bonus;

            //이펙트를 득점시만 실행한다.
            if (null != TopRaveBonusEffect.gameObject)
            {
				TopRaveBonusEffect.animation.ForcePlay( true );
            }
        }

		//게임 화면에 표시되는 임무 개수 표시하기
		public void SetTopMission(uint value)
		{
			if (null == TopMissionBase.gameObject)
			{
				return;
			}

			// The score text is activated in both branches; only the mission display depends on
			// the count.
			if (0 < value)
			{
				TopScoreText.gameObject.SetActive(true);

				TopMissionBase.gameObject.SetActive(true);
				if (null != TopMission)
				{
					TopMission.Value = value;
				}
			}
			else
			{
				TopScoreText.gameObject.SetActive(true);
				TopMissionBase.gameObject.SetActive(false);
			}
		}

		public void PlayMissShake()
		{
			// Does not restart a shake that is already running.
			if (!IsMissShakeAnimPlaying)
				MissShakeAnimSecRemain = MissShakeAnimSec;
		}
		private void StopMissShake()
		{
			MissShakeAnimSecRemain = 0;
			MissShakeAnimTrans.localPosition = Vector3.zero;
		}
		private void RenderMissShake()
		{
			if (!IsMissShakeAnimPlaying)
				return;
			// Remain 0.25 of 0.5 s with accel 2 and power 10 gives t 0.5, 0.25 and an offset of
			// 2.5; x flips sign every frame.
			var t = MissShakeAnimSecRemain / MissShakeAnimSec;
			var accela = Mathf.Pow(t, MissShakeAnimAccel);
			var d = accela * MissShakeAnimPower;
			var pos = MissShakeAnimTrans.localPosition;
			pos.x = (0f <= pos.x)? (-d): (d);
			MissShakeAnimTrans.localPosition = pos;
			MissShakeAnimSecRemain -= Time.deltaTime;
			if (0 > MissShakeAnimSecRemain) {
				MissShakeAnimSecRemain = 0;
			}
		}
		public void RenderGaugeSiren(bool on)
		{
			// Only switches when the requested state differs from whether the animation is
			// playing.
			if (GaugeSiren.animation.isPlaying != on) {
				GaugeSiren.AnimationPlayAndShow( on, true );
			}
		}
		#endregion
		/// <summary>
		/// Builds sprite names from a prefix and index (a0, a1, ... a10); resetting Length to 1
		/// keeps the prefix and reuses one builder. The other Load*Sprites methods follow the same
		/// pattern with their own prefixes.
		/// </summary>
		public void LoadArtistSprites(int artistCount)
		{
			StringBuilder sb = new StringBuilder(16);
			sb.Append('a');
			SpecialArtistSprites = new FastArray<UIAtlas.Sprite>(artistCount);
			for (int i = 0; i < artistCount; ++i) {
				sb.Length = 1;
				sb.Append(i.ToString("D1"));
				SpecialArtistSprites.Add( CardAtlas.GetSprite( sb.ToString() ) );
			}
		}
		/// <summary>
		/// Replaces the lookup with an already-built list instead of querying the atlas.
		/// </summary>
		public void LoadArtistSprites_FromLoadedData(FastArray<UIAtlas.Sprite> list) {
			SpecialArtistSprites = list;
		}
		public void LoadCardSprites(int cardCount) {
			StringBuilder sb = new StringBuilder(16);
			sb.Append('c');
			CardAtlasSprites = new FastArray<UIAtlas.Sprite>(cardCount);
			for (int i = 0; i < cardCount; ++i) {
				sb.Length = 1;
				sb.Append(i.ToString("D1"));
				CardAtlasSprites.Add( CardAtlas.GetSprite( sb.ToString() ) );
			}
		}
		public void LoadTierSprites(int cardCount) {
			StringBuilder sb = new StringBuilder(16);
			sb.Append('g');
			TierAtlasSprites = new FastArray<UIAtlas.Sprite>(cardCount);
			for (int i = 0; i < cardCount; ++i) {
				sb.Length = 1;
				sb.Append(i.ToString("D1"));
				TierAtlasSprites.Add( CardAtlas.GetSprite( sb.ToString() ) );
			}
		}
		public void LoadSignSprites(int cardCount) {
			StringBuilder sb = new StringBuilder(16);
			sb.Append('s');
			SignAtlasSprites = new FastArray<UIAtlas.Sprite>(cardCount);
			for (int i = 0; i < cardCount; ++i) {
				sb.Length = 1;
				sb.Append(i.ToString("D1"));
				SignAtlasSprites.Add( CardAtlas.GetSprite( sb.ToString() ) );
			}
		}
		//
		public void LoadCardSprites_FromLoadedData(FastArray<UIAtlas.Sprite> list) {
			CardAtlasSprites = list;
		}
		public void LoadTierSprites_FromLoadedData(FastArray<UIAtlas.Sprite> list) {
			TierAtlasSprites = list;
		}
		public void LoadSignSprites_FromLoadedData(FastArray<UIAtlas.Sprite> list) {
			SignAtlasSprites = list;
		}

		public void PlayCardChange()
		{
			this.CardBase.animation.ForcePlay( false );
		}

		public void StopCardChange()
		{
			this.CardBase.animation.ForceStop( true );
		}

		/// <summary>
		/// True once the card-change animation is no longer playing.
		/// </summary>
		public bool IsPlayCardChangeEnd()
		{
			return !this.CardBase.animation.isPlaying;
		}

		/// <summary>
		/// Uses tier + 1 as the index into the colour arrays, BottomBars, SideAniNames and
		/// SideBallSprites; only the BottomBars lookup is range-checked.
		/// </summary>
		public void SetCardTierColor(int frontTier)
		{
			var index = frontTier + 1;
			this.CurrentTierColorEff = CardTierColorsEff[index];
			this.CurrentTierColorFont = CardTierColorsFont[index];
			this.CurrentTierColorGlow = CardTierColorsGlow[index];

			foreach (var i in BottomBars)
				i.gameObject.SetActive(false);
			if (0 <= index && index < BottomBars.Length)
				BottomBars[index].gameObject.SetActive(true);
			//
			var t = CurrentTierColorGlow;
			this.TrackGlowL.sprite.color = t;
			this.TrackGlowR.sprite.color = t;
			//
			t = CurrentTierColorEff;
			// Keeps each sprite's current alpha so tinting does not override its fading.
			t.a = BottomBarEff.sprite.alpha;
			this.BottomBarEff.sprite.color = t;
			this.BottomBarEffColor.Color = t;
			for (int i = 0; i < Sides.Length; ++i) {
				// Keeps the side animation's position across the clip switch so it stays on the
				// beat set by RenderSide.
				var normalizedTime = Sides[i].defaultAnimState.normalizedTime;
				Sides[i].animation.Play( SideAniNames[index] );
				Sides[i].defaultAnimState.normalizedTime = normalizedTime;
			}
			for (int i = 0, im = SideEffs.Length; i < im; ++i) {
				t = CurrentTierColorEff;
				t.a = SideEffs[i].sprite.alpha;
				SideEffs[i].sprite.color = t;
				this.SideEffsColor[i].Color = t;
			}
			this.SideBallLeft.sprite.sprite = SideBallSprites[index];
			this.SideBallRight.sprite.sprite = SideBallSprites[index];
		}
	}
}

/*
 * Runs a calibration round that measures how early or late the player taps and turns the result
 * into a timing offset. SetState does each stage's entry work, and Update polls the current stage
 * until it can move on. The touch handlers also advance the stages. During play, each judged
 * note's signed offset is stored in one SyncNote marker, and the markers then slide to the centre
 * line. The offsets are then reduced to one centre value, and Step8_Great or Step4_2_Bad is chosen
 * from that. The static SyncStart and SyncCenter are shared with SyncNote.SetPos.
 */
using UnityEngine;
using Ext.Collection.AntiGC;
using Ext.Unity3D;

namespace Quaretra
{
	public class IngameAutoSync : com.quaretra.project.ngui.NGUIView
	{
		public enum STATE
		{
			Step0_Initial = 0,
			Step1_CheckYourRhythm,
			Step1_CheckYourRhythmReady,
			Step2_DefaultPlay,
			Step3_Wait,
			Step3_WaitFinally,
			Step4_1_Nice,
			Step4_2_Bad,

			Step6_SyncPlay,
			Step7_SyncWait,
			Step8_Great
		}

		/// <summary>
		/// One timing marker per playable note of the round. Base moves along y, and the Show
		/// methods turn on exactly one of Note, Stop or Check, while Hide turns off all three.
		/// </summary>
		[System.Serializable] public class SyncNote
		{
			public com.quaretra.project.ngui.UICache Base;
			public com.quaretra.project.ngui.UICache Note;
			public com.quaretra.project.ngui.UICache Stop;
			public com.quaretra.project.ngui.UICache Check;
			public AnimationClip TimingAppear;
			public AnimationClip TimingDisappear;
			AnimationState		TimingAppearState;
			AnimationState		TimingDisappearState;
			public UINumber		TimingPos;
			public UINumber		TimingNeg;

			[HideInInspector] public bool IsTimingAppear;
			[HideInInspector] public float DeltaSec;
			[HideInInspector] public bool IsValid;

			/// <summary>
			/// Caches both clips' AnimationStates from Base's Animation. Awake calls this for every
			/// marker, so the Play methods have states to pass.
			/// </summary>
			public void Open()
			{
				TimingAppearState = Base.animation[TimingAppear.name];
				TimingDisappearState = Base.animation[TimingDisappear.name];
			}

			public void Hide()
			{
				Note.gameObject.SetActive(false);
				Stop.gameObject.SetActive(false);
				Check.gameObject.SetActive(false);
			}
			public void ShowNote()
			{
				Note.gameObject.SetActive(true);
				Stop.gameObject.SetActive(false);
				Check.gameObject.SetActive(false);
			}
			public void ShowStop()
			{
				Note.gameObject.SetActive(false);
				Stop.gameObject.SetActive(true);
				Check.gameObject.SetActive(false);
			}
			public void ShowCheck()
			{
				Note.gameObject.SetActive(false);
				Stop.gameObject.SetActive(false);
				Check.gameObject.SetActive(true);
			}
			/// <summary>
			/// Interpolates y linearly from SyncStart at 0 to SyncCenter at 1. For example, with
			/// SyncStart -100, SyncCenter 0 and t01 0.5, y becomes -50.
			/// </summary>
			public void SetPos(float t01)
			{
				Vector3 pos = Base.transform.localPosition;
				pos.y = IngameAutoSync.SyncStart + (IngameAutoSync.SyncCenter - IngameAutoSync.SyncStart) * t01;
				Base.transform.localPosition = pos;
			}
			public void Invalid()
			{
				IsValid = false;
			}
			/// <summary>
			/// Shows the offset as a sign plus a whole part and a truncated hundredths part. For
			/// -0.137 the sign is 1, TimingPos gets 0 and TimingNeg gets 13.
			/// </summary>
			public void PlayTimingAppear(float deltaSec)
			{
				TimingPos.SelectedSign = 0f <= deltaSec ? 0 : 1;
				float delta = Mathf.Abs(deltaSec);
				uint uintDelta = (uint)delta;
				uint floatDelta = (uint)((delta - uintDelta) * 100.0f);
				TimingPos.ForceSetValue(uintDelta);
				TimingNeg.ForceSetValue(floatDelta);
				Base.ChangeAnimByClipAndState(TimingAppear, TimingAppearState);
				UnityExtension.ForcePlay(Base.animation, true);
				DeltaSec = deltaSec;
				IsValid = true;
				IsTimingAppear = true;
			}
			public void PlayTimingDisappear()
			{
				Base.ChangeAnimByClipAndState(TimingDisappear, TimingDisappearState);
				UnityExtension.ForcePlay(Base.animation, true);
				IsTimingAppear = false;
			}
		}
		public UIPanel Panel;

		public com.quaretra.project.ngui.UICache		Step1;

		public com.quaretra.project.ngui.UICache		Step1TouchSync;
		public com.quaretra.project.ngui.UICache		Step1TouchSync_Kr;

		public com.quaretra.project.ngui.UICache		Step3;

		public com.quaretra.project.ngui.UICache		Step8;
		public com.quaretra.project.ngui.UICache		Step8Text;
		public com.quaretra.project.ngui.UICache		Step8Text_Kr;
		public BoxCollider								Step8BoxCollider;

		/// <summary>
		/// Copied into the statics in Start because SyncNote has no reference to this instance.
		/// </summary>
		public float 		SyncStart_ = 0;
		public float		SyncCenter_ = 0;
		public static float SyncStart = 0;
		public static float SyncCenter = 0;
		public SyncNote[]	SyncNotes;
		/// <summary>
		/// Allocated in Awake and refilled on each CalculateTotalSyncSec call.
		/// </summary>
		FastArray<SyncNote>	SortedSyncNotes;
		/// <summary>
		/// The gap between two neighbouring offsets once the markers are sorted.
		/// </summary>
		struct DistanceInfo
		{
			public float Start;
			public float End;
			public float Distance;
		}
		FastValueArray<DistanceInfo> Distances;
		public com.quaretra.project.ngui.UICache TotalSync;
		public UINumber						TotalSyncPos;
		public UINumber						TotalSyncNeg;
		[HideInInspector] public float		TotalSyncSec;
		/// <summary>
		/// Time.time when Step3_WaitFinally began, and how far its timed sequence has advanced (0,
		/// 1 or 2).
		/// </summary>
		float		AutoSyncWaitingStartSec = 0;
		int			AutoSyncWaitingStep = 0;

		bool		IsAutoSyncSucceed;

		/// <summary>
		/// Ensures the REQUEST_LEAGUE event is sent at most once, whether Bad or Great comes first.
		/// </summary>
		bool		IsTutorialNotRequestLeague = true;

		[HideInInspector] public STATE		State = STATE.Step0_Initial;


		static System.Comparison<SyncNote>	czt;

		/// <summary>
		/// Orders markers by DeltaSec, ascending.
		/// </summary>
		static int SyncNoteSortComparer(SyncNote l, SyncNote r)
		{
			return l.DeltaSec > r.DeltaSec ? 1 : l.DeltaSec < r.DeltaSec ? -1 : 0;
		}

		/// <summary>
		/// Sorts the offsets, builds the gaps between neighbours, drops the two largest gaps, and
		/// measures the span of the gaps that remain. Since two gaps are removed and one must
		/// remain, SyncNotes needs at least four entries. For example, offsets -0.05, 0.00, 0.02,
		/// 0.04 and 0.18 give gaps 0.05, 0.02, 0.02 and 0.14.
		/// </summary>
		void CalculateTotalSyncSec()
		{
			// 노트 거리 체크하여 정렬
			SortedSyncNotes.Clear();
			for (int i = 0; i < SyncNotes.Length; ++i)
			{
				SortedSyncNotes.Add(SyncNotes[i]);
			}
			SortedSyncNotes.Sort(SyncNoteSortComparer);

			// 거리 정보 작성
			Distances.Clear();
			for (int i = 0; i < SyncNotes.Length - 1; ++i)
			{
				DistanceInfo dist = new DistanceInfo();
				dist.Start = SortedSyncNotes[i].DeltaSec;
				dist.End = SortedSyncNotes[i + 1].DeltaSec;
				dist.Distance = dist.End - dist.Start;
				Distances.Add(dist);
			}

			// 문제 가능성이 높은 녀석 처리
			// 1~2번 범위를 미뤄야 함 - d가 제일 높은 값을 찾을때까지 반복
			for (int j = 0; j < 2; ++j)
			{
				// Each pass removes the single largest gap. In the example, 0.14 goes first, then
				// 0.05, leaving 0.00→0.02 and 0.02→0.04.
				float maxDistance = 0f;
				int maxIndex = 0;
				for (int i = 0; i < Distances.Count; ++i)
				{
					DistanceInfo info = Distances[i];
					// Strict comparison keeps the earliest of equal gaps. If no gap is above zero,
					// maxIndex stays 0 and the first gap is removed.
					if (info.Distance <= maxDistance) continue;

					maxDistance = info.Distance;
					maxIndex = i;
				}
				Distances.RemoveAt(maxIndex);
			}

			// 노트 간격 계산
			DistanceInfo lastDistance = Distances[Distances.Count - 1];
			// The span runs from the first remaining Start to the last remaining End; in the
			// example, 0.04 - 0.00 = 0.04.
			float maxDelta = lastDistance.End - Distances[0].Start;

			// The round succeeds only if the span is under 0.2 s; otherwise the offset is reset to
			// 0.
			IsAutoSyncSucceed = 0.2f > maxDelta;
			if (IsAutoSyncSucceed)
			{
				// Midpoint of the span; in the example 0.00 + 0.02 = 0.02. It is clamped to ±0.2
				// s.
				float sum = Distances[0].Start + maxDelta * 0.5f;
				//중앙 계산
				TotalSyncSec = Mathf.Clamp(sum, -0.2f, 0.2f);
				Debug.Log("cen:" + sum + ", sync:" + TotalSyncSec);
			}
			else
			{
				TotalSyncSec = 0;
			}
		}

		void AppearTotalSync(bool isGood)
		{
			var node = TotalSync;
			var pos = TotalSyncPos;
			var neg = TotalSyncNeg;

			// Uses the same sign, whole and hundredths split as PlayTimingAppear. Because
			// TotalSyncSec is only ever 0 or clamped to ±0.2, the whole part shows 0.
			pos.SelectedSign = 0 <= TotalSyncSec ? 0 : 1;
			float uv = Mathf.Abs(TotalSyncSec);
			uint uintUV = (uint)uv;
			uint floatUV = (uint)((uv - uintUV) * 100.0f);
			pos.ForceSetValue(uintUV);
			neg.ForceSetValue(floatUV);
			node.AnimationPlayAndShow();
		}

		void Awake()
		{
			// Clears the flag that OnNext's wait loop polls.
			IngameView.IsTutorialNext = false;

			Step1TouchSync.gameObject.SetActive(false);
			Step1TouchSync_Kr.gameObject.SetActive(false);
			Step8Text.gameObject.SetActive(false);
			Step8Text_Kr.gameObject.SetActive(false);

			SortedSyncNotes = new FastArray<SyncNote>(SyncNotes.Length);
			// Sized for one gap between each pair of neighbouring markers.
			Distances = new FastValueArray<DistanceInfo>(SyncNotes.Length - 1);

			for (int i = 0; i < SyncNotes.Length; ++i)
			{
				SyncNote syncNote = SyncNotes[i];
				syncNote.Open();
			}
		}

		void Start()
		{
			// Start runs after every Awake and before the first Update, so the statics are set
			// before any SetPos call.
			SyncStart = SyncStart_;
			SyncCenter = SyncCenter_;

			SetState(STATE.Step0_Initial);
		}

		public void SetLanguage(bool isKorean)
		{
			if (isKorean)
			{
				Step1TouchSync_Kr.gameObject.SetActive(true);
				Step8Text_Kr.gameObject.SetActive(true);
			}
			else
			{
				Step1TouchSync.gameObject.SetActive(true);
				Step8Text.gameObject.SetActive(true);
			}
		}

		void ClearSyncNotes()
		{
			for (int i = 0; i < SyncNotes.Length; ++i)
			{
				SyncNote syncNote = SyncNotes[i];
				syncNote.SetPos(0);
				syncNote.Hide();
			}
		}

		void DisappearSyncNoteTimings()
		{
			for (int i = 0; i < SyncNotes.Length; ++i)
			{
				SyncNote syncNote = SyncNotes[i];
				syncNote.PlayTimingDisappear();
			}
		}

		void SetStep(int step)
		{
			Step1.gameObject.SetActive(step == 1);
			Step3.gameObject.SetActive(step == 3 || step == 7);
			Step8.gameObject.SetActive(step == 8);

			// Touch is accepted only on the start, Nice, Bad and Great screens; codes 41 and 42
			// are the two Step4 outcomes.
			UICamera.EnableProcessTouch = step == 1 || step == 41 || step == 42 || step == 8;
		}

		void SetState(STATE state)
		{
			State = state;

			switch (State)
			{
			case STATE.Step0_Initial:
				break;

			case STATE.Step1_CheckYourRhythm:
				SetStep(1);
				TotalSync.AnimationPlayAndShow(false, true);
				ClearSyncNotes();

				// The measuring run plays with zero calibration, so the captured offsets are raw.
				GameControl.Calibration = 0f;

				IngameView instance = IngameView.Instance;
				if (instance)
				{
					instance.ResyncNotes();
				}
				break;

			case STATE.Step1_CheckYourRhythmReady:
				break;

			case STATE.Step2_DefaultPlay:
				SetStep(2);

				if (IngameView.Instance) IngameView.Instance.GameFireRun();
				break;

			case STATE.Step3_Wait:
				SetStep(3);

				DisappearSyncNoteTimings();
				break;

			case STATE.Step3_WaitFinally:
				// Starts the clock for Update's 0.25 s and 0.5 s steps.
				AutoSyncWaitingStartSec = Time.time;
				AutoSyncWaitingStep = 0;
				break;

			case STATE.Step4_1_Nice:
				SetStep(41);

				AppearTotalSync(true);
				break;

			case STATE.Step4_2_Bad:
				SetStep(42);

				// Sent only during the tutorial, and only once per instance.
				if (IngameView.IsTutorialPlay && IsTutorialNotRequestLeague)
				{
					IsTutorialNotRequestLeague = false;
					if (IngameView.Instance)
						IngameView.Instance.DoEvent((int)IngameView.TUTORIAL_EVENT.REQUEST_LEAGUE, null);
				}
				break;

			case STATE.Step6_SyncPlay:
				{
					SetStep(6);

					if (IngameView.Instance) IngameView.Instance.GameFireRun();
				}
				break;

			case STATE.Step7_SyncWait:
				SetStep(7);

				DisappearSyncNoteTimings();
				break;

			case STATE.Step8_Great:
				SetStep(8);

				if (IngameView.IsTutorialPlay && IsTutorialNotRequestLeague)
				{
					IsTutorialNotRequestLeague = false;
					if (IngameView.Instance)
						IngameView.Instance.DoEvent((int)IngameView.TUTORIAL_EVENT.REQUEST_LEAGUE, null);
				}
				break;
			}
		}

		void Update()
		{
			switch (State)
			{
			case STATE.Step0_Initial:
				IngameView mainView = IngameView.Instance;
				if (mainView)
				{
					// Reparents under the main view's Root while keeping the local position and
					// resetting the scale to one. Panel.ResetRoot then runs before the flow
					// starts.
					Vector3 localPos = CachedTransform.localPosition;
					CachedTransform.parent = mainView.Root.transform;
					CachedTransform.localScale = Vector3.one;
					CachedTransform.localPosition = localPos;

					Panel.ResetRoot();
					SetState(STATE.Step1_CheckYourRhythm);
				}
				break;

			case STATE.Step1_CheckYourRhythm:
				// Waits for the main view to be ready. Step1_CheckYourRhythmReady then waits for
				// OnTouchToStart.
				if (null != IngameView.Instance && IngameView.STATE.ReadyToStart == IngameView.Instance.State)
				{
					SetState(STATE.Step1_CheckYourRhythmReady);
				}
				break;

			case STATE.Step1_CheckYourRhythmReady:
				break;

			case STATE.Step2_DefaultPlay:
			case STATE.Step6_SyncPlay:
				if (null != IngameView.Instance)
				{
					if (IngameView.Instance.State == IngameView.STATE.Stopped)
					{
						// The main view is reset before entering the wait stage that matches the
						// play stage: 2 leads to 3, and 6 leads to 7.
						IngameView.Instance.Reset();
						SetState(State == STATE.Step2_DefaultPlay ? STATE.Step3_Wait : STATE.Step7_SyncWait);
					}
					else if (IngameView.Instance.State == IngameView.STATE.Running)
					{
						var notes = IngameView.Instance.Notes;

						// 노트 비교 시간 처리
						int findedSyncNode = -1;
						// The nth playable note (single notes or long-note starts) drives
						// SyncNotes[n]. The chart's count of such notes therefore must not exceed
						// SyncNotes.Length.
						for (int i = 0; i < notes.Count; ++i)
						{
							Note note = notes[i];
							if (note.IsPlayNote == false)
								continue;

							if (note.IsLongNote && note.IsLongStart == false)
								continue;

							SyncNote syncNote = SyncNotes[++findedSyncNode];
							// Stop is shown once a note is judged, which freezes that marker for
							// the rest of the run.
							if (syncNote.Stop.gameObject.activeSelf)
								continue;

							float noteCali01 = note.PosCali01;
							// Only the last eighth of the approach is shown, remapped to 0..1. For
							// example, 0.9375 gives (0.0625)*8 = 0.5.
							float tick01 = (0.875f <= noteCali01 ? (noteCali01 - 0.875f)*8 : (0f));

							if (0 < tick01)
							{
								if (syncNote.Note.gameObject.activeSelf == false)
								{
									syncNote.ShowNote();
								}

								syncNote.SetPos(tick01);

								if (note.Judge != IngameView.JUDGEMENT.None)
								{
									syncNote.ShowStop();

									// The tick difference is converted as an absolute value, and
									// the sign is restored below. The offset is positive when the
									// judge tick comes after the note's calibrated tick.
									int jDeltaTick = note.JudgeTick - note.TickCali;
									float deltaSec = IngameView.Instance.Context.TickToSec(0 < jDeltaTick ? jDeltaTick : -jDeltaTick);

									// Misses and offsets beyond ±0.2 s are marked invalid
									// and get no timing popup.
									if (note.Judge == IngameView.JUDGEMENT.Miss || (0.2f < deltaSec || -0.2f > deltaSec))
									{
										syncNote.Invalid();
									}
									else
									{
										syncNote.PlayTimingAppear(0 < jDeltaTick ? deltaSec : -deltaSec);
									}

									// 다른 노트들은 Timing Anim 중지
									for (int j = 0; j < SyncNotes.Length; ++j)
									{
										// Only one timing popup stays visible: every other marker
										// still showing one plays its disappear clip.
										if (j == findedSyncNode) continue;

										SyncNote subSyncNote = SyncNotes[j];
										if (subSyncNote.IsTimingAppear)
										{
											subSyncNote.PlayTimingDisappear();
										}
									}
								}
							}
						}
					}
				}
				break;

			case STATE.Step3_Wait:
			case STATE.Step7_SyncWait:
				// Each frame, every unchecked marker moves 0.5 units toward SyncCenter. It snaps
				// to the centre and shows Check when it reaches or passes it. The stage ends once
				// all markers show Check.
				bool isAllChecked = true;
				for (int i = 0; i < SyncNotes.Length; ++i)
				{
					SyncNote syncNote = SyncNotes[i];
					if (syncNote.Check.gameObject.activeSelf) continue;

					isAllChecked = false;
					Vector3 pos = syncNote.Base.transform.localPosition;

					if (pos.y < IngameAutoSync.SyncCenter)
					{
						pos.y += 0.5f;
						if (pos.y >= IngameAutoSync.SyncCenter)
						{
							pos.y = IngameAutoSync.SyncCenter;
							syncNote.ShowCheck();
						}
					}
					else
					{
						pos.y -= 0.5f;
						if (pos.y <= IngameAutoSync.SyncCenter)
						{
							pos.y = IngameAutoSync.SyncCenter;
							syncNote.ShowCheck();
						}
					}

					syncNote.Base.transform.localPosition = pos;
				}

				if (isAllChecked)
					SetState(State == STATE.Step3_Wait ? STATE.Step3_WaitFinally : STATE.Step8_Great);
				break;
				
			case STATE.Step3_WaitFinally:
				float delta = Time.time - AutoSyncWaitingStartSec;
				// Shows the total at 0.25 s into the stage, then at 0.5 s chooses Great or Bad
				// from IsAutoSyncSucceed.
				if (0 == AutoSyncWaitingStep && 0.25f <= delta)
				{
					AutoSyncWaitingStep = 1;
					CalculateTotalSyncSec();
					AppearTotalSync(true);
				}
				else if (1 == AutoSyncWaitingStep && 0.5f <= delta)
				{
					AutoSyncWaitingStep = 2;
					if (IsAutoSyncSucceed)
					{
						SetState(STATE.Step8_Great);
					}
					else
					{
						SetState(STATE.Step4_2_Bad);
					}
				}
				break;

			case STATE.Step8_Great:
				break;
			}
		}

		void OnTouchToStart(GameObject go)
		{
			IngameView mainView = IngameView.Instance;
			if (mainView)
			{
				mainView.PlaySfx(IngameView.INGAME_SFX.SELECT);
				
				// Does nothing until the main view exists.
				SetState(STATE.Step2_DefaultPlay);
			}
		}

		void OnReplayAndSyncApply(GameObject go)
		{
			Debug.Log("<color=yellow>" + TotalSyncSec + "</color>");
			// Applies the measured offset, resyncs the notes, and replays the round as
			// Step6_SyncPlay.
			GameControl.Calibration = TotalSyncSec;
			IngameView mainView = IngameView.Instance;
			if (mainView)
			{
				mainView.ResyncNotes();
				mainView.PlaySfx(IngameView.INGAME_SFX.SELECT);
			}

			ClearSyncNotes();
			SetState(STATE.Step6_SyncPlay);
		}

		void OnReset(GameObject go)
		{
			// Zeroes both the calibration and the measured offset, then repeats the measuring run.
			GameControl.Calibration = TotalSyncSec = 0f;
			IngameView mainView = IngameView.Instance;
			if (mainView)
			{
				mainView.ResyncNotes();
				mainView.PlaySfx(IngameView.INGAME_SFX.CANCEL);
			}

			TotalSync.AnimationPlayAndShow(false, true);
			ClearSyncNotes();
			SetState(STATE.Step2_DefaultPlay);
		}

		void OnNext(GameObject go)
		{
			IngameView mainView = IngameView.Instance;
			if (mainView == null) return;

			Debug.Log("<color=yellow>" + TotalSyncSec + "</color>");
			GameControl.Calibration = TotalSyncSec;

			if (STATE.Step8_Great == State)
			{
				// Disabling the collider stops NGUI raycasts from hitting the Great screen during
				// the fade.
				Step8BoxCollider.enabled = false;
			}

			mainView.PlaySfx(IngameView.INGAME_SFX.SELECT);
			Fade.Out(
				Color.black
				, 0.6f
				, new Fade.OnDoneCallback(() =>
					{
						if (IngameView.IsTutorialPlay && IngameView.IsTutorialNext == false)
						{
							// During the tutorial, polls with a very long limit until
							// IngameView.IsTutorialNext is set. It then completes the indicator
							// and the wait before loading the league.
							Wait.ActiveWithProgress(100000000f, true, delegate(Wait.Data d)
								{
									if (LoadingIndicator.IsActive == false) LoadingIndicator.Active();

									if(IngameView.IsTutorialNext)
									{
										LoadingIndicator.Complete();
										Wait.Complete(d);
										mainView.DoEvent((int)IngameView.TUTORIAL_EVENT.LOADING_LEAGUE, null);
									}
								});
						}
						else
						{
							// Outside the tutorial, or once the next step is already flagged, the
							// league loads straight after the fade.
							mainView.DoEvent((int)IngameView.TUTORIAL_EVENT.LOADING_LEAGUE, null);
						}
					}
				)
				, -100
			);
		}
	}
}

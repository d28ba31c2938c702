/*
 * Popup with two views, a per-song ranking and a hall of fame, that share difficulty buttons and a
 * countdown to the ranking's end. OnBuild wires both scrollers, loads the album art, sets titles
 * and sizes the side bars. OnRefresh shows the layout for the current state and fills that view's
 * list through the listener callbacks in Param. Button presses and countdown expiry are reported
 * through DoEvent. Each refresh starts a new countdown coroutine and uses remainingTimeTaskId to
 * retire the previous one.
 */
using UnityEngine;
using System;
using System.Collections;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using UnityEngine.UI;

namespace Quaretra
{
	public class MusicRankingPopup : Popup
	{
		// Public Const Values
		public enum Event
		{
			MusicRanking,
			HallOfFame,
			TheFirst,
			UpdateMusicRanking,
			UpdateHallOfFame,
			Easy,
			Normal,
			Hard
		}
		public enum STATE
		{
			MusicRanking,
			HallOfFame
		}

		private readonly float maxWidth = 700f;
		// Common Source
		[SerializeField, Header("Common")]
		private Text remainingTime;
		[SerializeField]
		private ExpandButton easyButton;
		[SerializeField]
		private ExpandButton normalButton;
		[SerializeField]
		private ExpandButton hardButton;

		DateTime endTime;
		/// <summary>
		/// Incremented on each refresh. A countdown coroutine runs only while the id it captured
		/// still equals this value.
		/// </summary>
		private int remainingTimeTaskId;

		// MusicRanking Source
		[SerializeField, Header("MusicRanking")]
		private GameObject musicRankingLayout;
		[SerializeField]
		private MusicRankingScrollView musicRankingScroll;
		[SerializeField]
		private ExpandButton btnHallOfFame;
		[SerializeField]
		private RawImage album;
		[SerializeField]
		private Text musicTitle;
		[SerializeField]
		private MusicRankingItemView topRanking;
		[SerializeField]
		private Image rankingLeftBar;
		[SerializeField]
		private Image rankingRightBar;
		// HallOfFame Source
		[SerializeField, Header("HallOfFame")]
		private Text hallOfFameTopTitle;
		[SerializeField]
		private GameObject hallOfFameTopEffect;
		[SerializeField]
		private GameObject hallOfFameLayout;
		[SerializeField]
		private HallOfFameScrollView hallOfFameScroll;
		[SerializeField]
		private ExpandButton btnMusicRanking;
		[SerializeField]
		private Text hallOfFameTitle;
		[SerializeField]
		private Image hallOfFameLeftBar;
		[SerializeField]
		private Image hallOfFameRightBar;

		private STATE state;

		public MusicRankingScrollView MusicRankingScroll{
			get { return musicRankingScroll; }
		}
		public HallOfFameScrollView HallOfFameScroll{
			get { return hallOfFameScroll; }
		}
		public STATE State{
			get { return state; }
		}

		private readonly float rankingBasicPos = -10f;
		private readonly float rankingNormalPos = -20f;
		private readonly float basicAlpha = 1f;
		private readonly float notSelectedAlpha = 0.35f;

		private readonly float hallOfFameBasicPos = -35f;
		private readonly float hallOfFameNormalPos = -50f;

		public delegate MusicRankingItemView.Param MusicRankingListener(int ranking);
		public delegate HallOfFameItemView.Param HallOfFameListener(int code);
		public delegate Difficult DifficultLestener();

		public class Param : Popup.Param
		{
			public MusicRankingListener musicRankingListener;
			public HallOfFameListener hallOfFameListener;
			public Func<DateTime> timeFunc;
			public Func<DateTime> endTimeFunc;
			public Action<MusicRankingPopup,GameObject> itemClickedCallback;
			public Action<MusicRankingPopup,GameObject> hallOfFameClickedCallback;

			public WWWFile.DownloadPath albumPath;
			public string musicRankingPopupTitle;
			public string hallOfFamePopupTitle;
			public string musicTitle;
			public string hallOfFameTitle;
			public DifficultLestener difficult;
			public long rankEndTime;
			public int rankingCount;
			public int musicCount;
		}

		protected override void OnBuild()
		{
			base.OnBuild ();
			var p = (Param)paramBuffer;

			state = STATE.MusicRanking;
			hallOfFameLayout.gameObject.SetActive (false);
			musicRankingScroll.Scroller.Delegate = musicRankingScroll;
			hallOfFameScroll.Scroller.Delegate = hallOfFameScroll;
			WWWManaged.SetCdnTexture(album, p.albumPath, null, null, false, true, null);

			musicTitle.text = p.musicTitle;
			hallOfFameTitle.text = p.hallOfFameTitle;

			// Rank 0 goes to the separate top item view. The scroll list starts at rank 1, as set
			// up in OnRefresh.
			topRanking.Refresh (p.musicRankingListener (0));
			endTime = p.endTimeFunc ();

			// The handlers read p's callbacks when a touch happens, so a callback assigned to this
			// Param later is still used.
			musicRankingScroll.BindEvent<MusicRankingScrollView.TouchEvent>(MusicRankingScrollView.TouchEvent.User, (int evt, object arg) => {
				if ( p.itemClickedCallback != null )
				{
					p.itemClickedCallback.Invoke(this, (GameObject)arg);
				}
			});
			hallOfFameScroll.BindEvent<HallOfFameScrollView.TouchEvent>(HallOfFameScrollView.TouchEvent.User, (int evt, object arg) => {
				if ( p.hallOfFameClickedCallback != null )
				{
					p.hallOfFameClickedCallback.Invoke(this, (GameObject)arg);
				}
			});

			// Each bar gets half of the width left after the title text and album art. For
			// example, a 300-wide title and 100-wide album give (700 - 400) * 0.5 = 150 per bar.
			float size = (maxWidth - (musicTitle.preferredWidth + album.rectTransform.GetWidth ())) * 0.5f;
			rankingLeftBar.rectTransform.SetWidth (size);
			rankingRightBar.rectTransform.SetWidth (size);

			// The same split applies to the hall of fame title, which has no album: a 200-wide
			// title gives 250 per bar.
			float size2 = (maxWidth - (hallOfFameTitle.preferredWidth)) * 0.5f;
			hallOfFameLeftBar.rectTransform.SetWidth (size2);
			hallOfFameRightBar.rectTransform.SetWidth (size2);

			btnMusicRanking.Text = p.musicRankingPopupTitle;
			btnHallOfFame.Text = p.hallOfFamePopupTitle;
		}

		/// <summary>
		/// Each refresh queues a new countdown task, and earlier tasks stop at their next frame.
		/// </summary>
		protected override void OnRefresh ()
		{
			base.OnRefresh ();
			var p = (Param)paramBuffer;

			SetLayout (state, p);
			// p.difficult is read on every refresh, so the highlighted button follows the current
			// difficulty.
			SetButtons (p.difficult ());

			if (state == STATE.MusicRanking) {
				musicRankingScroll.Refresh ();
				topRanking.Refresh (p.musicRankingListener (0));
				// topRanking holds rank 0, so the list gets rankingCount - 1 slots and slot i asks
				// for rank i + 1. With rankingCount 10 the list shows ranks 1 to 9.
				musicRankingScroll.SetSlot (p.rankingCount - 1, (MusicRankingItemView view, int index) => {
					return p.musicRankingListener (index + 1);
				});
			} else {
				hallOfFameScroll.Refresh ();
				// Hall of fame slots map directly: slot i asks for entry i, with musicCount slots
				// in all.
				hallOfFameScroll.SetSlot (p.musicCount, (HallOfFameItemView view, int index) => {
					return p.hallOfFameListener (index);
				});
			}

			int taskId = ++remainingTimeTaskId;
			// taskId is a per-call copy compared against the live field. The this == null part
			// also stops the task once Unity has destroyed the popup.
			CancellableSignal signal = new CancellableSignal (new CancellableSignal.BooleanFunction(()=>{
				return this == null || taskId != remainingTimeTaskId;
			}));
			CoroutineTaskManager.AddTask (RemainingTimeTask(signal, p));
		}

		private IEnumerator RemainingTimeTask (CancellableSignal signal, Param param)
		{
			WaitForEndOfFrame wfef = new WaitForEndOfFrame();
			bool wasRunning = false;
				
			while (true)
			{
				// The text is written before the first wait, so the countdown appears immediately.
				// endTimeFunc is called anew each frame, so a moved end time is picked up.
				var now = param.timeFunc();
				TimeSpan remainingTime = param.endTimeFunc() - now;
				UpdateRemainingTime (remainingTime);
				
				yield return wfef;
				
				if(CancellableSignal.IsCanceled(signal))
				{
					yield break;
				}
				
				// The end check uses the time read before the wait. The last text shown is
				// therefore a zero or negative span.
				if(now >= param.endTimeFunc())
				{
					break;
				}
				wasRunning = true;
			}
			
			// wasRunning stays false only when the end had already passed on the first pass. In
			// that case a refresh after expiry raises no update event.
			if (!wasRunning)
			{
				yield break;
			}
			
			// The event follows the state at expiry, not the state when the task started.
			if (state == STATE.MusicRanking) {
				DoEvent (Event.UpdateMusicRanking, this);
			} else {
				DoEvent (Event.UpdateHallOfFame, this);
			}
		}

		public void UpdateRemainingTime(TimeSpan time)
		{
			// Each part is padded to two digits and Days is not capped: 1 day 2 h 3 min 4 s shows
			// 01:02:03:04, and 123 days shows 123 first.
			remainingTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", time.Days, time.Hours, time.Minutes, time.Seconds);
		}

		#region BUTTON EVENTS
		public void OnTheFirst()
		{
			DoEvent (Event.TheFirst, null);
		}

		/// <summary>
		/// Only sets the state and raises the event. The layout changes the next time OnRefresh
		/// runs.
		/// </summary>
		public void OnMusicRanking()
		{
			state = STATE.MusicRanking;
			DoEvent (Event.MusicRanking, null);
		}

		public void OnHallOfFame()
		{
			state = STATE.HallOfFame;
			DoEvent (Event.HallOfFame, null);		
		}

		public void OnEasy()
		{
			DoEvent (Event.Easy, null);
		}

		public void OnNormal()
		{
			DoEvent (Event.Normal, null);
		}

		public void OnHard()
		{
			DoEvent (Event.Hard, null);
		}
		#endregion

		#region SET LAYOUT AND BUTTON
		/// <summary>
		/// The state parameter shadows the field, so the layout follows the value passed in.
		/// </summary>
		private void SetLayout(STATE state, Param p)
		{
			switch (state) {
			case STATE.MusicRanking:
				musicRankingLayout.SetActive (true);
				hallOfFameLayout.SetActive (false);
				title.text = p.musicRankingPopupTitle;
				title.gameObject.SetActive (true);
				hallOfFameTopTitle.gameObject.SetActive (false);
				hallOfFameTopEffect.gameObject.SetActive (false);
				break;
			case STATE.HallOfFame:
				musicRankingLayout.SetActive (false);
				hallOfFameLayout.SetActive (true);
				hallOfFameTopTitle.text = p.hallOfFamePopupTitle;
				title.gameObject.SetActive (false);
				hallOfFameTopTitle.gameObject.SetActive (true);
				hallOfFameTopEffect.gameObject.SetActive (true);
				break;
			}
		}
		// 버튼 셋팅
		private void SetButtons(Difficult difficult)
		{
			// The selected button gets the active image at full alpha and the other two get the
			// inactive image at 0.35. A value outside these three cases leaves the buttons
			// unchanged.
			switch (difficult) {
			case Difficult.EASY:
				easyButton.ActiveButtonImage ();
				easyButton.Label.SetAlpha (basicAlpha);
				normalButton.InActiveButtonImage ();
				normalButton.Label.SetAlpha (notSelectedAlpha);
				hardButton.InActiveButtonImage ();
				hardButton.Label.SetAlpha (notSelectedAlpha);

				break;
			case Difficult.NORMAL:
				easyButton.InActiveButtonImage ();
				easyButton.Label.SetAlpha (notSelectedAlpha);
				normalButton.ActiveButtonImage ();
				normalButton.Label.SetAlpha (basicAlpha);
				hardButton.InActiveButtonImage ();
				hardButton.Label.SetAlpha (notSelectedAlpha);
				break;
			case Difficult.HARD:
				easyButton.InActiveButtonImage ();
				easyButton.Label.SetAlpha (notSelectedAlpha);
				normalButton.InActiveButtonImage ();
				normalButton.Label.SetAlpha (notSelectedAlpha);
				hardButton.ActiveButtonImage ();
				hardButton.Label.SetAlpha (basicAlpha);
				break;
			}
		}
		#endregion
	}
}

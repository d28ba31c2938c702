/*
 * Refresh writes every label and control from one Param while a flag is raised, so the toggle
 * callbacks that Unity fires when isOn is set send nothing. After that, only user changes send
 * events through DoEvent. The presenter is expected to answer each event with a new Param and
 * another Refresh. GetParam hands out one reused Param for that purpose.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Game option tab of the settings popup: graphic quality, touch sync, music sync, BGM and
	/// effect sound. Graphic sends the chosen value (int), BGM and EffectSound send on/off (bool).
	/// </summary>
	public class GameOptionView : View
	{
		public enum TouchEvent
		{
			Graphic,
			TouchSyncAdjust,
			TouchSyncReset,
			MusicSyncMinus,
			MusicSyncPlus,
			BGM,
			EffectSound,
		}

		public class Param
		{
			public string graphicTitleText;
			public string graphicLowText;
			public string graphicHighText;
			/// <summary>
			/// The index of the graphic toggle to turn on. An index outside the toggles leaves them
			/// all off.
			/// </summary>
			public int graphicValue;
			public string touchSyncTitleText;
			public string touchSyncAdjustText;
			public string touchSyncResetText;
			public string musicSyncTitleText;
			public string musicSyncValueText;
			public bool isAbleMinus;
			public bool isAblePlus;
			public string bgmTitleText;
			public string bgmOnText;
			public string bgmOffText;
			/// <summary>
			/// Any non-zero bgmValue or effectSoundValue turns its toggle on. For example, both 1
			/// and 2 mean on.
			/// </summary>
			public int bgmValue;
			public string effectSoundTitleText;
			public string effectSoundOnText;
			public string effectSoundOffText;
			public int effectSoundValue;
		}
		#region EDITOR
		[SerializeField] Text graphicTitle;
		[SerializeField] Toggle[] graphicToggles;
		[SerializeField] Text graphicLow;
		[SerializeField] Text graphicHigh;
		[SerializeField] Text touchSyncTitle;
		[SerializeField] ExpandButton btnTouchSyncAdjust;
		[SerializeField] ExpandButton btnTouchSyncReset;
		[SerializeField] Text musicSyncTitle;
		[SerializeField] Text musicSyncValue;
		[SerializeField] ExpandButton btnMusicSyncMinus;
		[SerializeField] ExpandButton btnMusicSyncPlus;
		[SerializeField] Text bgmTitle;
		[SerializeField] Toggle bgmToggle;
		[SerializeField] Text bgmOn;
		[SerializeField] Text bgmOff;
		[SerializeField] Text effectSoundTitle;
		[SerializeField] Toggle effectSoundToggle;
		[SerializeField] Text effectSoundOn;
		[SerializeField] Text effectSoundOff;
		#endregion

		/// <summary>
		/// This is created lazily and reused by every GetParam call, so callers overwrite the same
		/// object each time.
		/// </summary>
		private Param paramBuffer;
		private bool isRefreshing;

		public Param GetParam()
		{
			if (paramBuffer == null)
			{
				paramBuffer = new Param();
			}
			return paramBuffer;
		}

		public void Refresh(Param param)
		{
			// Setting isOn below invokes the toggles' change callbacks. This flag stops them from
			// echoing Refresh's own values back as events, and it must be cleared at the end.
			isRefreshing = true;
			graphicTitle.text = param.graphicTitleText;
			graphicLow.text = param.graphicLowText;
			graphicHigh.text = param.graphicHighText;
			for (int i = 0; i < graphicToggles.Length; ++i)
			{
				// With graphicValue 1 and three toggles, only toggles[1] is turned on.
				graphicToggles[i].isOn = i == param.graphicValue;
			}
			touchSyncTitle.text = param.touchSyncTitleText;
			btnTouchSyncAdjust.Text = param.touchSyncAdjustText;
			btnTouchSyncReset.Text = param.touchSyncResetText;
			musicSyncTitle.text = param.musicSyncTitleText;
			musicSyncValue.text = param.musicSyncValueText;
			btnMusicSyncMinus.interactable = param.isAbleMinus;
			btnMusicSyncPlus.interactable = param.isAblePlus;
			bgmTitle.text = param.bgmTitleText;
			bgmOn.text = param.bgmOnText;
			bgmOff.text = param.bgmOffText;
			bgmToggle.isOn = 0 != param.bgmValue;
			effectSoundTitle.text = param.effectSoundTitleText;
			effectSoundOn.text = param.effectSoundOnText;
			effectSoundOff.text = param.effectSoundOffText;
			effectSoundToggle.isOn = 0 != param.effectSoundValue;
			isRefreshing = false;
		}

		/// <summary>
		/// Called by the graphic toggle; its index in graphicToggles is the value sent.
		/// </summary>
		public void OnChangedGraphic(Toggle toggle)
		{
			// A toggle being turned off sends nothing, so only the one that is now on reports its
			// index. IndexOf gives -1 for a toggle that is not in graphicToggles.
			if (!isRefreshing && toggle.isOn)
			{
				DoEvent(TouchEvent.Graphic, System.Array.IndexOf(graphicToggles, toggle));
			}
		}

		public void OnClickedTouchSyncAdjust() { DoEvent(TouchEvent.TouchSyncAdjust); }
		public void OnClickedTouchSyncReset() { DoEvent(TouchEvent.TouchSyncReset); }
		public void OnClickedMusicSyncMinus() { DoEvent(TouchEvent.MusicSyncMinus); }
		public void OnClickedMusicSyncPlus() { DoEvent(TouchEvent.MusicSyncPlus); }

		public void OnChangedBGM(Toggle toggle)
		{
			if (!isRefreshing)
			{
				// Unlike Graphic, every change sends, on or off, as the bool isOn.
				DoEvent(TouchEvent.BGM, toggle.isOn);
			}
		}

		public void OnChangedEffectSound(Toggle toggle)
		{
			if (!isRefreshing)
			{
				DoEvent(TouchEvent.EffectSound, toggle.isOn);
			}
		}
	}
}

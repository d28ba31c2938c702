/*
 * Keeps a static Instance pointing at the bar that awoke most recently, and only that same object
 * clears it on destroy. A click is mapped to an EventType by the clicked object's name. The Update
 * methods write values onto the texts and gauge, capping counts at a display maximum. Actions
 * added to the touch lock run on every touch until HideTouchLock drops them.
 */
using System;

using Ext.String;
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// The top bar shared by the menu scenes: profile, level, currencies and the menu buttons.
	/// ViewControl binds the buttons' events and feeds the user's values.
	/// </summary>
	public class TopView : View
	{
		public enum EventType
		{
			Info,
			Headphone,
			RhythmPoint,
			Diamond,
			Ruby,
			Expand,
			Notice,
			Setting,
			Help,
			Select,
		}

		public static TopView Instance { get; private set; }

		#region EDITOR
		[SerializeField] RawImage profile;
		[SerializeField] Text nickname;
		[SerializeField] Text level;
		[SerializeField] Text title;
		[SerializeField] Image expGauge;
		[SerializeField] Text exp;
		[SerializeField] Text headphone;
		[SerializeField] Text remainingTime;
		[SerializeField] Text rhythmPoint;
		[SerializeField] Text diamond;
		[SerializeField] Text ruby;
		[SerializeField] Text[] expandTexts;
		[SerializeField] GameObject effect;
		[SerializeField] GameObject touchLock;
		#endregion

		private Action touchLockFunction;

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			// Without this check, a bar destroyed after a newer one has awoken would clear the
			// newer Instance.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void OnClick(GameObject go)
		{
			EventType type;
			// The match is case-sensitive, and a name that is not an EventType member is ignored,
			// so a button's object must be named exactly like a member, such as "Ruby".
			if (Enum.TryParse(go.name, out type))
			{
				DoEvent(type, go);
			}
		}

		public void Initialize(string text1, string text2, string text3)
		{
			var texts = new string[] { text1, text2, text3 };
			// Fills at most three texts, stopping at whichever is shorter: expandTexts or the
			// three arguments. A null array leaves everything unchanged.
			for (int i = 0; expandTexts != null && i < expandTexts.Length && i < texts.Length; ++i)
			{
				expandTexts[i].text = texts[i];
			}
		}

		public void UpdateProfile(WWWFile.DownloadPath path)
		{
			WWWManaged.SetCdnTexture(profile, path);
		}

		public void UpdateNickname(string text)
		{
			nickname.text = text;
		}

		public void UpdateLevel(short starType, short value, string titleText)
		{
			level.text = value.ToString();
			title.text = titleText;
		}

		/// <summary>
		/// At the maximum level the gauge is full and shows maxText.
		/// </summary>
		public void UpdateExp(int value, int max, bool isMax, string maxText)
		{
			// For example, value 30 with max 120 fills a quarter. A max of 0 or less shows an
			// empty gauge instead of dividing by zero, and values outside 0..max are clamped.
			expGauge.fillAmount = isMax ? 1f : (0 < max ? Mathf.Clamp01((float)value / max) : 0f);
			exp.text = isMax ? maxText : string.Format("{0}/{1}", value, max);
		}

		public void UpdateHeadphone(int count, int displayMax, bool isCharging)
		{
			// A count above displayMax shows displayMax, so 150 with 99 shows 99.
			headphone.text = Math.Min(count, displayMax).ToCommaSeparatedStringI();
			remainingTime.gameObject.SetActive(isCharging);
		}

		public void UpdateRemainingTime(DateTime time, bool isCharging)
		{
			remainingTime.gameObject.SetActive(isCharging);
			// Only the minutes and seconds of time are shown; any hours or date part is dropped.
			remainingTime.text = time.ToString("mm:ss");
		}

		public void UpdateRhythmPoint(int value, int displayMax)
		{
			rhythmPoint.text = Math.Min(value, displayMax).ToCommaSeparatedStringI();
		}

		public void UpdateDiamond(int value, int displayMax)
		{
			diamond.text = Math.Min(value, displayMax).ToCommaSeparatedStringI();
		}

		public void UpdateRuby(int value, int displayMax)
		{
			ruby.text = Math.Min(value, displayMax).ToCommaSeparatedStringI();
		}

		public void ActiveEffect()
		{
			effect.SetActive(true);
		}

		public void InactiveEffect()
		{
			effect.SetActive(false);
		}

		public void ShowTouchLock()
		{
			touchLock.SetActive(true);
		}

		public void HideTouchLock()
		{
			touchLock.SetActive(false);
			touchLockFunction = null;
		}

		/// <summary>
		/// A touch on the lock runs the function (ResultScene skips its animation).
		/// </summary>
		public void AddFunctionTouchLock(Action function)
		{
			// Delegates combine, so each call adds another action, and adding the same action
			// twice runs it twice.
			touchLockFunction += function;
		}

		public void OnTouchLock()
		{
			if (touchLockFunction != null)
			{
				touchLockFunction();
			}
		}

		/// <summary>
		/// Shows the headphone count dropping to count; onSound runs as it drops and onDone after.
		/// </summary>
		public void PlayConsumeTicket(int count, Action onDone, Action onSound)
		{
			if (onSound != null)
			{
				onSound();
			}
			headphone.text = count.ToCommaSeparatedStringI();
			if (onDone != null)
			{
				onDone();
			}
		}
	}
}

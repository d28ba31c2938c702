/*
 * Refresh writes every label from one Param while isRefreshing is set, so setting the toggles'
 * isOn sends no Language events, and it disables the link button of the channel already linked.
 * SetLayout shows one page per STATE and remembers it; the Back and Ok clicks send that state so
 * the receiver can tell which page they came from. GetParam hands out one reused Param for the
 * caller to fill and pass back to Refresh.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Setting tab of the settings popup: account link (with its sub-pages, one per STATE) and
	/// language. Language sends the chosen index (int); Back and Ok send the current STATE.
	/// </summary>
	public class SettingView : View
	{
		public enum TouchEvent
		{
			Account,
			Disconnect,
			Back,
			Facebook,
			Google,
			Ok,
			Language,
		}

		public enum STATE
		{
			Main,
			SelectFlatformChannel,
			AlreadyFlatformChannel,
			DisconnectConfirm,
			PrevisouAccountConfirm,
		}

		public class LanguageInfo
		{
			public string language;
			/// <summary>
			/// Space left of the label, in layout units.
			/// </summary>
			public int space;
		}

		public class Param
		{
			public string accountTitleText;
			public string accountStateText;
			public string languageTitleText;
			public List<LanguageInfo> languages;
			/// <summary>
			/// Index into languages of the toggle to turn on; if it is past the list, every toggle
			/// is off.
			/// </summary>
			public short currentLanguage;
			public string backText;
			public string connectTitleText;
			public string facebookText;
			public string googleText;
			public PlatformChannel channel;
			public string alreadyTitleText;
			public string alreadyChannelText;
			public string confirmText;
			public string okText;
			public string cancelText;
		}
		#region EDITOR
		[SerializeField] GameObject[] layouts;
		[SerializeField] Text accountTitle;
		[SerializeField] Text accountState;
		[SerializeField] Text languageTitle;
		[SerializeField] Toggle[] languageToggles;
		[SerializeField] Text[] languageTexts;
		[SerializeField] ExpandButton[] btnBacks;
		[SerializeField] Text connectTitle;
		[SerializeField] ExpandButton btnFacebook;
		[SerializeField] ExpandButton btnGoogle;
		[SerializeField] Text alreadyTitle;
		[SerializeField] Text alreadyChannel;
		[SerializeField] Text confirm;
		[SerializeField] ExpandButton btnOk;
		[SerializeField] ExpandButton btnCancel;
		#endregion

		private Param paramBuffer;
		/// <summary>
		/// True only inside Refresh; OnChangedLanguage ignores changes while it is set.
		/// </summary>
		private bool isRefreshing;

		public STATE State { get; private set; }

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
			isRefreshing = true;
			accountTitle.text = param.accountTitleText;
			accountState.text = param.accountStateText;
			languageTitle.text = param.languageTitleText;
			for (int i = 0; i < languageToggles.Length; ++i)
			{
				// Toggles beyond the languages list, or all of them when it is null, are hidden;
				// languageTexts must be at least as long as languageToggles.
				bool has = param.languages != null && i < param.languages.Count;
				languageToggles[i].gameObject.SetActive(has);
				if (has)
				{
					var info = param.languages[i];
					languageTexts[i].text = info.language;
					var rt = languageTexts[i].rectTransform;
					// Moves the label right by space, keeping its height.
					rt.anchoredPosition = new Vector2(info.space, rt.anchoredPosition.y);
					languageToggles[i].isOn = i == param.currentLanguage;
				}
			}
			for (int i = 0; i < btnBacks.Length; ++i)
			{
				btnBacks[i].Text = param.backText;
			}
			connectTitle.text = param.connectTitleText;
			btnFacebook.Text = param.facebookText;
			btnGoogle.Text = param.googleText;
			// Example: channel FACEBOOK leaves only the Google button clickable.
			btnFacebook.interactable = param.channel != PlatformChannel.FACEBOOK;
			btnGoogle.interactable = param.channel != PlatformChannel.GOOGLE;
			alreadyTitle.text = param.alreadyTitleText;
			alreadyChannel.text = param.alreadyChannelText;
			confirm.text = param.confirmText;
			btnOk.Text = param.okText;
			btnCancel.Text = param.cancelText;
			isRefreshing = false;
		}

		/// <summary>
		/// Shows the layout of the state and hides the others.
		/// </summary>
		public void SetLayout(STATE state)
		{
			State = state;
			for (int i = 0; i < layouts.Length; ++i)
			{
				// Layouts must be ordered as the STATE values: Main is 0, DisconnectConfirm is 3.
				layouts[i].SetActive(i == (int)state);
			}
		}

		public void OnClickedAccount() { DoEvent(TouchEvent.Account); }
		public void OnClickedDisconnect() { DoEvent(TouchEvent.Disconnect); }
		public void OnClickedFacebook() { DoEvent(TouchEvent.Facebook); }
		public void OnClickedGoogle() { DoEvent(TouchEvent.Google); }
		public void OnClickedBack() { DoEvent(TouchEvent.Back, State); }
		public void OnClickedOk() { DoEvent(TouchEvent.Ok, State); }

		public void OnChangedLanguage(Toggle toggle)
		{
			if (!isRefreshing && toggle.isOn)
			{
				// Sends the toggle's position in languageToggles, which matches its index in
				// languages; a toggle not in the array gives -1.
				DoEvent(TouchEvent.Language, System.Array.IndexOf(languageToggles, toggle));
			}
		}
	}
}

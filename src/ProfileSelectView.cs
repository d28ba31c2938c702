/*
 * Shows the profile or nation grid, fills the selected item's info from ProfileParam or
 * NationParam, and turns clicks into TouchEvent values passed to DoEvent. Initialize must run
 * first: it keeps the Param whose texts SetButton reads and builds the artist toggles that
 * SetSelectOption indexes into. SetSelectOption flips a toggle under the isSettingOption guard, so
 * a choice made by code sends no ArtistList event while a user's choice does. The profile button's
 * ButtonState is kept so a click can become Buy, Unavailable or ChangeProfile.
 */
using System.Collections.Generic;

using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Profile picker of the profile scene: the profile grid (filtered by the artist list) or the
	/// nation grid, and the selected item's info with one button whose look follows ButtonState.
	/// </summary>
	public class ProfileSelectView : View
	{
		public enum TouchEvent
		{
			Profile,
			Nation,
			ChangeProfile,
			ChangeNation,
			ArtistList,
			Buy,
			Unavailable,
		}

		public enum ButtonState
		{
			Current,
			Select,
			Buy,
			Unavailable,
		}

		/// <summary>
		/// Inside this class the name View means this enum, not the base class; SetShowView takes
		/// it.
		/// </summary>
		public enum View
		{
			ProfileView,
			NationView,
		}

		public class Param
		{
			public List<string> names;
			public string selectText;
			public string buyText;
			public string profileText;
			public string nationText;
		}

		public class ProfileParam
		{
			public WWWFile.DownloadPath profilePath;
			public string artistName;
			public string version;
			public string description;
			public string price;
			public string guide;
			public ButtonState buttonState;
		}

		public class NationParam
		{
			public WWWFile.DownloadPath nationPath;
			public string nationName;
			public ButtonState buttonState;
		}
		#region EDITOR
		[SerializeField] ProfileScrollView selectProfileScrollView;
		[SerializeField] NationScrollView selectNationScrollView;
		[SerializeField] GameObject profileView;
		[SerializeField] GameObject nationView;
		[SerializeField] ExpandButton btnProfile;
		[SerializeField] ExpandButton btnNation;
		[SerializeField] Toggle artistTemplate;
		[SerializeField] RectTransform artistRoot;
		[SerializeField] RawImage profile;
		[SerializeField] Text artistName;
		[SerializeField] Text version;
		[SerializeField] Text description;
		[SerializeField] Text guide;
		[SerializeField] ExpandButton btnProfileSelect;
		[SerializeField] RawImage nation;
		[SerializeField] Text nationName;
		[SerializeField] ExpandButton btnNationSelect;
		[SerializeField] Animation selectAnim;
		#endregion

		private Param paramBuffer;
		private readonly List<Toggle> artists = new List<Toggle>();
		/// <summary>
		/// State of the last non-null RefreshProfile, read by OnClickedChangeProfile; a null
		/// refresh leaves it unchanged.
		/// </summary>
		private ButtonState profileState;
		/// <summary>
		/// True only while SetSelectOption changes a toggle.
		/// </summary>
		private bool isSettingOption;

		public ProfileScrollView SelectProfileScrollView { get { return selectProfileScrollView; } }
		public NationScrollView SelectNationScrollView { get { return selectNationScrollView; } }
		public bool IsProfileInitialize { get; private set; }
		public bool IsNationInitialize { get; private set; }

		public void Initialize(Param param)
		{
			paramBuffer = param;
			btnProfile.Text = param.profileText;
			btnNation.Text = param.nationText;
			// One toggle per name, in order; its position is the option sent with ArtistList.
			for (int i = 0; i < param.names.Count; ++i)
			{
				var toggle = Instantiate(artistTemplate, artistRoot);
				toggle.GetComponentInChildren<Text>().text = param.names[i];
				// The for variable i is shared by every iteration, so each listener captures its
				// own copy of the position.
				int index = i;
				toggle.onValueChanged.AddListener((isOn) =>
				{
					// Turning a toggle off also fires this listener; only turning one on reports.
					if (isOn)
					{
						OnChangedArtistList(index);
					}
				});
				artists.Add(toggle);
			}
			IsProfileInitialize = true;
		}

		public void SetSelectOption(int index)
		{
			isSettingOption = true;
			// The index must lie within the toggles Initialize built; if that toggle is already
			// on, Unity raises no value change, so nothing runs.
			artists[index].isOn = true;
			isSettingOption = false;
		}

		/// <summary>
		/// A null param (nothing selected) clears the info.
		/// </summary>
		public void RefreshProfile(ProfileParam param)
		{
			profile.gameObject.SetActive(param != null);
			btnProfileSelect.gameObject.SetActive(param != null);
			if (param == null)
			{
				artistName.text = version.text = description.text = guide.text = string.Empty;
				return;
			}
			WWWManaged.SetCdnTexture(profile, param.profilePath);
			artistName.text = param.artistName;
			version.text = param.version;
			description.text = param.description;
			guide.text = param.guide;
			profileState = param.buttonState;
			// The profile passes its price; RefreshNation passes an empty one, so the nation
			// button shows no price even in the Buy state.
			SetButton(btnProfileSelect, param.buttonState, param.price);
		}

		public void RefreshNation(NationParam param)
		{
			// Set even for a null param, so a cleared nation still counts as initialised.
			IsNationInitialize = true;
			nation.gameObject.SetActive(param != null);
			btnNationSelect.gameObject.SetActive(param != null);
			if (param == null)
			{
				nationName.text = string.Empty;
				return;
			}
			WWWManaged.SetCdnTexture(nation, param.nationPath);
			nationName.text = param.nationName;
			SetButton(btnNationSelect, param.buttonState, string.Empty);
		}

		/// <summary>
		/// Current disables the button; Buy shows the buy text and price.
		/// </summary>
		private void SetButton(ExpandButton button, ButtonState state, string price)
		{
			// Example: Buy with price "300" gives buyText and "300"; Select gives selectText and
			// no price; Unavailable stays clickable so that click can be reported.
			button.interactable = state != ButtonState.Current;
			button.Text = state == ButtonState.Buy ? paramBuffer.buyText : paramBuffer.selectText;
			button.Price = state == ButtonState.Buy ? price : string.Empty;
		}

		public void SetShowView(View view)
		{
			profileView.SetActive(view == View.ProfileView);
			nationView.SetActive(view == View.NationView);
		}

		public void PlaySelectAnim()
		{
			if (selectAnim != null)
			{
				selectAnim.Play();
			}
		}

		public void OnClickedProfile() { DoEvent(TouchEvent.Profile); }
		public void OnClickedNation() { DoEvent(TouchEvent.Nation); }
		public void OnClickedChangeNation() { DoEvent(TouchEvent.ChangeNation); }

		/// <summary>
		/// The profile button sends by its state: ChangeProfile, Buy or Unavailable.
		/// </summary>
		public void OnClickedChangeProfile()
		{
			// Current and Select both reach the default, but SetButton makes a Current button
			// non-interactable.
			switch (profileState)
			{
			case ButtonState.Buy:
				DoEvent(TouchEvent.Buy);
				break;
			case ButtonState.Unavailable:
				DoEvent(TouchEvent.Unavailable);
				break;
			default:
				DoEvent(TouchEvent.ChangeProfile);
				break;
			}
		}

		private void OnChangedArtistList(int index)
		{
			if (!isSettingOption)
			{
				DoEvent(TouchEvent.ArtistList, index);
			}
		}
	}
}

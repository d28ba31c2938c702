/*
 * Runs a three-popup tutorial flow: choose a profile, choose a nation, then confirm a name card
 * built from both choices. Each step queues icon paths under a preload group and preloads them
 * behind the loading indicator. It then opens the next popup and hides the previous one, and the
 * new popup's back handler shows the previous one again. The two selection fields are written by
 * the click handlers and read by GetNameCardParam and the final server request. The popups and the
 * presenter close only when the server accepts the change and the tutorial step reports 1000.
 */
using Ext.String;
using Mina.Wrapper;
using System.Collections.Generic;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;

namespace Quaretra
{
	public class TutorialProfilePresenter : IPresenter
	{
		/// <summary>
		/// Both codes stay -1 until a click handler sets them. GetNameCardParam skips the related
		/// fields when a lookup returns null.
		/// </summary>
		private long SelectedProfileCode = -1;
		private short SelectedNationCode = -1;
		
		public TutorialProfilePresenter() { }
		
		/// <summary>
		/// The back button is disabled while the profile popup is shown. It is enabled on moving to
		/// the nation popup and disabled again when that popup's back handler returns to the
		/// profile popup.
		/// </summary>
		protected override void OnOpen()
		{
			// 1. select profile.
			var pollParam = new TutorialProfilePopup.Param();
			pollParam.icon = LocaleControl.GetString(100, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			pollParam.title = LocaleControl.GetString(100, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			pollParam.message = LocaleControl.GetString(100, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			pollParam.btnOkText = LocaleControl.GetString(100, LocaleControl.LanguageBuiltInType, LocaleType.Button);
			pollParam.useBtnClose = false;
			
			var profileDataList = new List<ProfileDataWrapper.Data>();
			// The list order follows the enumeration of TutorialMap, and the click handler's code
			// argument indexes this list rather than holding a profile code.
			foreach (var pair in ProfileDataWrapper.TutorialMap)
			{
				var d = pair.Value;
				profileDataList.Add(d);
			}
			pollParam.itemCount = profileDataList.Count;
			pollParam.selectedIndex = -1;
			for (int i = 0; i < profileDataList.Count; i++)
			{
				PreloadControl.AddDownloadPath("TutorialProfile", profileDataList[i].IconImagePath);
			}
			pollParam.profileItems = profileDataList;
			pollParam.selectCallback = (popup, index) =>
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
				// The OK button is enabled only while an item is selected, that is, when the index
				// is not -1.
				popup.BtnOkEnable = index != -1;
			};
			pollParam.onClickedProfileHandler = (pop, code) =>
			{
				pop.SetSelectProfile(profileDataList[code].IconImagePath);
        pop.SetSelectName(profileDataList[code].artistData.Name);
				// The stored value is the data's own Code, which is what GetNameCardParam and
				// changeProfileImage expect.
				SelectedProfileCode = profileDataList[code].Code;
			};
			pollParam.useBtnClose = false;
			pollParam.onClickedSelectHandler = onClickedProfileSelect;
			SceneControl.IsEnableBackButton = false;
			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("TutorialProfile", () =>
			{
				LoadingIndicator.Complete();
				// The result callback is empty; the flow continues only through
				// onClickedSelectHandler.
				Popup.Open("Popup_Tutorial_Profile", pollParam, (pop, btn) =>
				{
				});
			});
		}

		/// <summary>
		/// Receives the profile popup so that the nation popup's back handler can show it again.
		/// The nation icons are queued under "ProfileSelect", which must match the group passed to
		/// PreloadTexture below.
		/// </summary>
		private void onClickedProfileSelect(TutorialProfilePopup pop)
		{
			// 2. move nation select
			SceneControl.IsEnableBackButton = true;
	
			var nationParam = new TutorialNationPopup.Param();
			nationParam.icon = LocaleControl.GetString(101, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			nationParam.title = LocaleControl.GetString(101, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			nationParam.message = LocaleControl.GetString(101, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			nationParam.btnOkText = LocaleControl.GetString(101, LocaleControl.LanguageBuiltInType, LocaleType.Button);
			nationParam.useBtnClose = false;
			var nationDataList = new List<NationDataWrapper.Data>();
			// As with profiles, the click handler's code indexes this list in the enumeration
			// order of NationDataWrapper.Map.
			foreach (var pair in NationDataWrapper.Map)
			{
				NationDataWrapper.Data d = pair.Value;
				nationDataList.Add(d);
			}
			nationParam.itemCount = nationDataList.Count;
			nationParam.selectedIndex = -1;
			for (int i = 0; i < nationDataList.Count; i++)
			{
				PreloadControl.AddDownloadPath("ProfileSelect", nationDataList[i].IconImagePath);
			}
			nationParam.nationItems = nationDataList;
			nationParam.selectCallback = (popup, index) =>
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
				popup.BtnOkEnable = index != -1;
			};
			nationParam.onClickedNationHandler = (popup, code) =>
			{
				popup.SetSelectNation(nationDataList[code].IconImagePath);
          popup.SetSelectNationName(nationDataList[code].Name);

				SelectedNationCode = nationDataList[code].Code;
			};
	
			// Going back disables the back button again, because the profile popup is again the
			// first step.
			nationParam.onClickedBackHandler = (popup) =>
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
				SceneControl.IsEnableBackButton = false;
				popup.Close();
				pop.Show();
			};
	
			nationParam.onClickedSelectHandler = onClickedNationSelect;
	
			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("ProfileSelect", () =>
				{
					// 2.1 profile select close
					pop.Hide();
	
					LoadingIndicator.Complete();
					Popup.Open("Popup_Tutorial_Nation", nationParam, (popup, btn) =>
					{
					});
				});
		}
	
		/// <summary>
		/// The name card parameters are built here, so they reflect the profile and nation chosen
		/// at the moment the nation popup is confirmed.
		/// </summary>
		private void onClickedNationSelect(TutorialNationPopup pop)
		{
			// 3. move namecard confirm screen
			var cardParam = new TutorialNameCardPopup.Param();
			cardParam.icon = LocaleControl.GetString(102, LocaleControl.LanguageBuiltInType, LocaleType.Icon);
			cardParam.title = LocaleControl.GetString(102, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			cardParam.message = LocaleControl.GetString(102, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			cardParam.btnOkText = LocaleControl.GetString(102, LocaleControl.LanguageBuiltInType, LocaleType.Button);
	
			cardParam.useBtnClose = false;
			cardParam.nameCardParam = GetNameCardParam();
	
			cardParam.onClickedBackHandler = (popup) =>
			{
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
				popup.Close();
				pop.Show();
			};
			
			// download preload
			PreloadControl.AddDownloadPath("NationSelect", cardParam.nameCardParam.profileImage);
			PreloadControl.AddDownloadPath("NationSelect", cardParam.nameCardParam.nameImage);
			PreloadControl.AddDownloadPath("NationSelect", cardParam.nameCardParam.signatureImage);
			PreloadControl.AddDownloadPath("NationSelect", cardParam.nameCardParam.nationImage);
			
			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("NationSelect", () =>
				{
					pop.Hide();
	
					LoadingIndicator.Complete();
					// Only the OK button starts the request; any other button leaves the popup
					// open.
					Popup.Open("Popup_Tutorial_Namecard", cardParam, (popup, btn) =>
					{
						if (btn.isOk)
						{
                            LoadingIndicator.Active();

                            // The selected codes are passed as trailing arguments. On success,
                            // local user data is updated before the tutorial step is reported.
                            AccountCommand.changeProfileImage((handle) =>
                            {
                                LoadingIndicator.Complete();
                                if (handle.isSucceed)
                                {
                                    // apply to user data.
                                    UserControl.SetNation(SelectedNationCode);
                                    UserControl.SetProfile(SelectedProfileCode);

                                    LoadingIndicator.Active();
                                    TutorialControl.TutorialStepComplete(TutorialStep.ProfileSetting, (result) =>
                                    {
                                        LoadingIndicator.Complete();
                                        // Any result other than 1000, or a failed profile request,
                                        // leaves every popup open and the presenter running.
                                        if (result == 1000)
                                        {
                                            // close success
                                            Popup.CloseAll();
                                            Close(true);
                                        }
                                        else
                                        {
                                            // close fail
                                        }
                                    });
                                }
                                else
                                {

                                }
                            }, SelectedProfileCode, SelectedNationCode);
						}
					});
				});
		}
	
		/// <summary>
		/// Fills the profile and nation parts only when their lookups succeed. The level title
		/// comes from the user's current level. The best-score and most-played fields have null
		/// images and all use the same locale string.
		/// </summary>
		private NameCardView.Param GetNameCardParam()
		{
			var param = new NameCardView.Param();
			ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(SelectedProfileCode);
      if (profileData != null)
      {
        param.profileImage = profileData.IconImagePath;
        param.nameImage = profileData.artistData.NameCardNameImagePath;   // use artist name image.
        param.signatureImage = profileData.artistData.NameCardSignImagePath;
      }
			param.nickname = UserControl.Nickname;
			param.userTitle = UserLevelDataWrapper.GetData(UserControl.Level).Title;
			param.condition = UserControl.ConditionMessage;
			param.levelIcon = UserControl.LevelData.StarType;
			param.level = UserControl.Level;
			NationDataWrapper.Data nationdata = NationDataWrapper.GetData(SelectedNationCode);
			if (nationdata != null)
			{
				param.nationImage = nationdata.IconImagePath;
				param.nation = nationdata.Name;
			}
			param.card = null;
			param.bestScoreAlbumImage = null;
			param.bestScoreTitle = LocaleControl.GetString(20403123);
			param.bestScoreScore = LocaleControl.GetString(20403123);
			param.mostPlayAlbumImage = null;
			param.mostPlayTitle = LocaleControl.GetString(20403123);
			param.mostPlayCount = LocaleControl.GetString(20403123);
			return param;
		}
	}
}

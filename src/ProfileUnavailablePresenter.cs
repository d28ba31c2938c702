/*
 * Shows a notice that a profile picture is unavailable. OnOpen looks up the profile by the code in
 * paramBuffer and preloads its icon behind a loading indicator. It then opens a one-button popup
 * whose title and button come from locale entry 6045 and whose message is the caller's text
 * verbatim. Closing the popup triggers nothing further.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
	public class ProfileUnavailablePresenter : IPresenter 
	{
		public new class Param : IPresenter.Param
		{
			public long profileCode;
		    public string text;
		}

		protected override void OnOpen()
		{
			Param param = paramBuffer as Param;
			ProfileDataWrapper.Data data =
				ProfileDataWrapper.GetData(param.profileCode);

			LoadingIndicator.Active();
			PreloadControl.PreloadTexture(data.IconImagePath, () =>
			{
				LoadingIndicator.Complete();

				ProfileUnavailablePopup.Param popupParam = new ProfileUnavailablePopup.Param();
				popupParam.title = LocaleControl.GetString(6045, LocaleControl.LanguageBuiltInType, LocaleType.Title);
				popupParam.message = param.text;
				popupParam.btnOkText = LocaleControl.GetString(6045, LocaleControl.LanguageBuiltInType, LocaleType.Button);
				popupParam.profilePath = data.IconImagePath;

				Popup.Open("Popup_Profile_Unavailable", popupParam, (pop, btn) =>
				{
				});
			});
		}
	}
}

/*
 * Shows a tutorial-skip popup with the player's profile artist image after that image is
 * preloaded. The OK button closes the presenter with false. The other button reports the AutoSync
 * tutorial step and, when the result is 1000, records that step on the user and closes the
 * presenter with true.
 */
using Ext.Unity3D.Cdn;
using Mina.Wrapper;

namespace Quaretra
{
	public class TutorialSkipPresenter : IPresenter
	{
		public TutorialSkipPresenter() { }
	
		protected override void OnOpen()
		{
			var param = new TutorialSkipPopup.Param();
			param.message = LocaleControl.GetString(6023, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			param.skipText = LocaleControl.GetString(6023, LocaleControl.LanguageBuiltInType, LocaleType.Button);
			param.btnOkText = LocaleControl.GetString(6023, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
			param.artistPath = UserControl.ProfileData.artistData.TutorialArtistImagePath;
	
			LoadingIndicator.Active();
			// The artist image path itself is passed as the preload key here.
			PreloadControl.PreloadTexture(param.artistPath, () =>
			{
				LoadingIndicator.Complete();
				Popup.Open("Popup_Tutorial_Skip", param, (popup, btn) =>
				{
					if (btn.isOk)
					{
						Close(false);
					}
					else
					{
						TutorialControl.TutorialStepComplete(TutorialStep.AutoSync, (result) =>
						{
							LoadingIndicator.Complete();
							// Only a result of 1000 updates the local step; any other result
							// leaves the popup's outcome unhandled and the presenter open.
							if (result == 1000)
							{
								UserControl.TutorialStep = TutorialStep.AutoSync;
								// close success
								Close(true);
							}
							else
							{
								// close fail
							}
						});
					}
				});
			});
		}
	}
}

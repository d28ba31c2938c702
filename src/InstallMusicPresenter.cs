/*
 * Downloads the selected music unless all of it is already installed, checking network
 * reachability first. With no connection, a popup re-runs OnOpen on OK. On a carrier data network,
 * a warning popup must be confirmed before continuing; otherwise the install popup opens at once.
 * OpenInstallMusicPopup preloads the album image, starts the download and shows a gauge popup that
 * polls downloadProgress, which the download callback writes. A reported failure opens a popup
 * whose OK re-enters OpenInstallMusicPopup after a one-second wait.
 */
using Ext.String;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Mina.Wrapper;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class InstallMusicPresenter : IPresenter
	{
		public InstallMusicPresenter()
		{
		}

		/// <summary>
		/// Written by the download callback and read by the gauge popup's progressCallback. It is
		/// reset to zero at the start of each attempt, so a retry starts the gauge from nothing.
		/// </summary>
		float downloadProgress = 0.0f;

		protected override void OnOpen()
		{
			MusicDataWrapper.Data musidData = GameControl.SelectedMusic;
			if (musidData.IsInstalledAll == true)
			{
				Close(true);
				return;
			}


			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				ViewControl.OpenNetworkNotConnectedPopup(
					delegate (Popup pop, Popup.Result btn)
					{
						if (btn.isOk == true)
						{
							// Retrying calls OnOpen again, so the installed check and both
							// reachability tests run anew.
							OnOpen();
						}
					}
				);
				return;
			}
			
			if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				ViewControl.OpenDownloadByDataWarningPopup_WithSetupWifi(
					delegate (Popup pop, Popup.Result btn)
					{
						if (btn.isOk == true)
						{
							OpenInstallMusicPopup(musidData);
						}
						else
						{
							Close(false);
						}
					}
				);
				return;
			}

			OpenInstallMusicPopup(musidData);
		}

		private void OpenInstallMusicPopup(MusicDataWrapper.Data md)
		{
			downloadProgress = 0.0f;

			LoadingIndicator.Active();

			// All steps after the preload run inside this callback, so the download starts only
			// once the album texture has loaded.
			Action callback = delegate ()
			{
				LoadingIndicator.Complete();

				GaugePopup.Param p = new GaugePopup.Param();
				p.title = LocaleControl.GetString(201, LocaleControl.LanguageBuiltInType, LocaleType.Title);
				p.btnOkText = LocaleControl.GetString(201, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
				p.btnCancelText = LocaleControl.GetString(201, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
				p.delayTime = 0;
				p.displayTerm = ViewControl.LoadingTipTerm;
				p.tip = delegate () { return ViewControl.GetLoadingTip(); };
				p.albumPath = md.Album.ImageLargePath;
				p.albumTitle = md.Album.Name;
				p.musicTitle = md.MusicName;
				p.progressCallback =
					delegate (GaugePopup pop)
					{
						// The popup calls this to refresh its gauge: it sets the percent label
						// from the shared progress and returns the raw value.
						pop.SetPercent(downloadProgress.ToPercentStringF());
						return downloadProgress;
					};

				// The returned signal is kept so that the cancel branch below can stop this
				// download. Only a completion that also reports failure is acted on here.
				Ext.Async.CancellableSignal signal = SelectMusicControl.DownloadMusic(md,
					delegate (float progress, bool isDone, bool isFailed)
					{
						downloadProgress = progress;

						// 다운로드 완료
						if (isDone == true)
						{
							// 실패
							if (isFailed == true)
							{
								OpenInstallFailedPopup(md);
							}
						}
					});

				Popup.Open("Popup_Gauge", p,
					delegate (Popup popup, Popup.Result btn)
					{
						// OK waits one second behind the loading indicator and then closes with
						// true. Any other result cancels the download through its signal and
						// closes with false.
						if (btn.isOk == true)
						{
							LoadingIndicator.Active();
							Wait.Active(1.0f, true,
								delegate (Wait.Data _)
							{
								LoadingIndicator.Complete();
								Close(true);
							});
						}
						else
						{
							Ext.Async.CancellableSignal.Cancel(signal);
							Close(false);
						}
					},
					null);
			};

			PreloadControl.PreloadTexture(md.Album.ImageLargePath, callback);
		}

		/// <summary>
		/// Opened from the download callback. OK rebuilds the whole install flow after a one-second
		/// wait, including a new album preload, a new download and reset progress; any other result
		/// closes with false.
		/// </summary>
		private void OpenInstallFailedPopup(MusicDataWrapper.Data md)
		{
			MessagePopup.Param p = new MessagePopup.Param();
			p.title = LocaleControl.GetString(202, LocaleControl.LanguageBuiltInType, LocaleType.Title);
			p.message = LocaleControl.GetString(202, LocaleControl.LanguageBuiltInType, LocaleType.Message);
			p.btnOkText = LocaleControl.GetString(202, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
			p.btnCancelText = LocaleControl.GetString(202, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);

			Popup.Open("Popup_Gauge_Failed", p,
				delegate (Popup pop, Popup.Result btn)
				{
					if (btn.isOk == true)
					{
						LoadingIndicator.Active();
						Wait.Active(1.0f, true,
							delegate (Wait.Data _)
							{
								LoadingIndicator.Complete();
								OpenInstallMusicPopup(md);
							}
						);
					}
					else
					{
						Close(false);
					}
				},
				null);
		}
	}
}

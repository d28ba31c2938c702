using System;
using Quaretra.Network;

namespace Quaretra
{
	/// <summary>
	/// What the client does with a failed server call. Client hands a failed call only to the
	/// exception handler registered here (while NetworkControl is open), never to the request's
	/// callback. So the handler decides:
	/// - a call marked setExternalOption(1), and every call the server answered with a failure
	///   code, goes back to its callback, whose failure branch handles the code (its default case
	///   ends in Except);
	/// - a call that got no answer (HTTP error, timeout) asks the player: retry, or give the
	///   failure to the callback.
	/// </summary>
	public static class ApiExceptControl
	{
		public const int EXTERNAL_OPTION_CALLER = 1;

		public static bool IsOpened { get; private set; }

		public static void Open()
		{
			Close();
			IsOpened = true;
			Client.registExceptionHandler(OnException);
		}

		public static void Close()
		{
			if (IsOpened) {
				IsOpened = false;
				Client.unregistExceptionHandler(OnException);
			}
		}

		/// <summary>
		/// A failure the caller does not handle: shows it with its code and, when closed, runs the
		/// callback or, without one, restarts the game (the caller's flow has stopped).
		/// </summary>
		public static void Except(int code = 0, Action callback = null)
		{
			if (code == ResponseCode.REQUIRED_UPDATE_CLIENT) {
				ViewControl.OpenClientUpdatedPopup();
				return;
			}
			ViewControl.OpenNetworkIrreducibleFailedPopup(code, (popup, btn) => {
				if (callback != null) {
					callback();
				} else {
					SystemControl.Reset();
				}
			});
		}

		private static void OnException(Client.NetworkHandler handle)
		{
			if (handle.externalOptionFlag == EXTERNAL_OPTION_CALLER
				|| handle.status == Client.NetworkHandler.STATUS.FailedApi) {
				Answer(handle);
				return;
			}

			Popup.OnResultCallback onClose = (popup, btn) => {
				if (btn.isOk) {
					Client.instance.requestRetry(handle);
				} else {
					Answer(handle);
				}
			};
			if (handle.status == Client.NetworkHandler.STATUS.FailedHttp) {
				ViewControl.OpenHttpErrorPopup(handle.httpErrorStatus, onClose);
			} else {
				ViewControl.OpenNetworkFailedPopup(handle.code, onClose);
			}
		}

		private static void Answer(Client.NetworkHandler handle)
		{
			if (handle.request.callback != null) {
				handle.request.callback(handle);
			}
		}
	}
}

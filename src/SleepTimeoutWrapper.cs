using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Screen sleep control. Loading and play keep the screen on; menus hand it back to the
	/// system setting, which UpdateSystemSetting renews on every touch so the screen does not go
	/// dark while the player is using it.
	/// </summary>
	public static class SleepTimeoutWrapper
	{
		public static void SetNeverSleep()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		public static void SetSystemSetting()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		public static void UpdateSystemSetting()
		{
			// Setting the timeout again restarts the system's idle countdown.
			if (0 < Input.touchCount) {
				SetSystemSetting();
			}
		}
	}
}

using System;
using Ext.Event;

namespace Quaretra
{
	/// <summary>A counted busy indicator: shown while any Active (or ActiveTwo) is not yet matched by Complete
	/// (CompleteTwo). Turning on and off is broadcast on BroadcastTunnel&lt;int, bool&gt; under ViewControl.SCREEN_LOCK_LOAD.</summary>
	public static class LoadingIndicator {
		static int count, countTwo;

		public static bool IsActive { get { return 0 < count || 0 < countTwo; } }
		public static void Active() { Change(ref count, 1); }
		public static void Complete() { Change(ref count, -1); }
		public static void ActiveTwo() { Change(ref countTwo, 1); }
		public static void CompleteTwo() { Change(ref countTwo, -1); }

		static void Change(ref int counter, int delta) {
			bool was = IsActive;
			counter = Math.Max(0, counter + delta);
			if (was != IsActive) BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_LOAD, IsActive);
		}
	}
}

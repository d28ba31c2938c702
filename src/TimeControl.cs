/*
 * Keeps a server-based clock. Refresh asks the server for a timestamp and pairs it with a native
 * monotonic reading; later times add the monotonic time elapsed since then to the server value.
 * Until a Refresh succeeds, every getter returns a fixed value (-1, DateTime.MinValue, 0 or
 * Sunday). Current values are cached once per frame, counted by Update, while Real values are
 * computed on every read.
 */
using System;

namespace Quaretra {
	public static class TimeControl {
		public static bool IsOpened { get; private set; }
		/** 핵심 처리 */
		public static void Open(Action<Quaretra.Network.Client.NetworkHandler> callback) {
			Close();

			IsOpened = true;

			Refresh(callback, true);
		}
		/** 조작 중지 */
		public static void Close() {
			if (IsOpened) {
				IsOpened = false;
				IsSynced = false;
			}
		}

		/** 게임서버 동기화 처리 */
		public static long ServerRealTimeMs { get; private set; }

		public static DateTime ServerRealTime { get; private set; }

        public static long NativeMonotonicTimeMs { get { return (long)SEQ.seq.seq_platform_time_ms(); } }

        private static ulong CurrentLocalTimePerFrame_;
        public static long BaseCpuTimeMs { get; private set; }

        public static DateTime BaseCpuTime { get; private set; }

        /// <summary>
        /// Server time minus device UTC at sync. RealTimeBySystem adds it to the device clock, so
        /// unlike the other times it follows device clock changes.
        /// </summary>
        public static TimeSpan SystemTimeTerm { get; private set; }

        public static bool IsSynced { get; private set; }

		private static ulong Frame = 0;

		public static void Update() {
			Frame++;
		}

        private static void UpdateCurrentTimes() {
            // Recomputes only when Update has advanced the frame since the last read, so a sync
            // that lands mid-frame shows in the Current values only from the next frame.
            if (CurrentLocalTimePerFrame_ != Frame) {
                CurrentLocalTimePerFrame_ = Frame;
                // Example: the server gives 1,000,000 ms and the base reading is 50,000 ms. A
                // later monotonic 53,500 gives local 3,500 and current 1,003,500.
                CurrentLocalTimeMs_ = NativeMonotonicTimeMs - BaseCpuTimeMs;
                CurrentTimeMs_ = ServerRealTimeMs + CurrentLocalTimeMs_;
                CurrentTime_ = Ext.TimeExtension.MsToDateTime(CurrentTimeMs_);
            }
        }

		private static long CurrentLocalTimeMs_;

        public static long CurrentLocalTimeMs { get {
			if (false == IsSynced) {
				return -1;
			}
            UpdateCurrentTimes();
			return CurrentLocalTimeMs_;
		} }

		private static long CurrentTimeMs_;

        public static long CurrentTimeMs { get {
			if (false == IsSynced) {
				return -1;
			}
            UpdateCurrentTimes();
			return CurrentTimeMs_;
		} }

		private static DateTime CurrentTime_;

        public static DateTime CurrentTime { get {
			if (false == IsSynced) {
				return DateTime.MinValue;
			}
            UpdateCurrentTimes();
			return CurrentTime_;
		} }

        public static long CurrentDay { get {
			if (false == IsSynced) {
				return 0;
			}
			// Whole days since DateTime.MinValue, truncated.
			return (long)new TimeSpan(CurrentTime.Ticks).TotalDays;
		} }

        public static int CurrentDayOfMonth { get {
			if (false == IsSynced) {
				return 0;
			}
			return CurrentTime.Day;
		} }

        public static DayOfWeek CurrentDayOfWeek { get {
			if (false == IsSynced) {
				return DayOfWeek.Sunday;
			}
			return CurrentTime.DayOfWeek;
		} }

        public static long RealLocalTimeMs { get {
			if (false == IsSynced) {
				return -1;
			}
			return NativeMonotonicTimeMs - BaseCpuTimeMs;
		} }

        public static long RealTimeMs { get {
			if (false == IsSynced) {
				return -1;
			}
			return ServerRealTimeMs + RealLocalTimeMs;
		} }

        public static DateTime RealTime { get {
			if (false == IsSynced) {
				return DateTime.MinValue;
			}
			return Ext.TimeExtension.MsToDateTime(RealTimeMs);
		} }

        public static long RealDay { get {
			if (false == IsSynced) {
				return 0;
			}
			return (long)new TimeSpan(RealTime.Ticks).TotalDays;
		} }

        public static int RealDayOfMonth { get {
			if (false == IsSynced) {
				return 0;
			}
			return RealTime.Day;
		} }

        public static DayOfWeek RealDayOfWeek { get {
			if (false == IsSynced) {
				return DayOfWeek.Sunday;
			}
			return RealTime.DayOfWeek;
		} }

        public static DateTime RealTimeBySystem { get {
			if (false == IsSynced) {
				return DateTime.MinValue;
			}
			return DateTime.UtcNow.Add(SystemTimeTerm);
		} }

		public static int RefreshGeneration { get; private set; }

		public static void Refresh(Action<Quaretra.Network.Client.NetworkHandler> callback, bool isNetworkTest = false) {
			// Each call takes a new generation, and a response for an older call is ignored
			// entirely, its callback included.
			++RefreshGeneration;
			int generation = RefreshGeneration;
			// The getters return their fixed values from here until a response succeeds.
			IsSynced = false;
			Quaretra.Network.Command.PlatformCommand.getTimestamp((handle, timestamp) => {
				if (generation == RefreshGeneration) {
					if (handle.isSucceed) {
						ServerRealTimeMs = timestamp;
						ServerRealTime = Ext.TimeExtension.MsToDateTime(ServerRealTimeMs);
						// The server time and the monotonic base are captured together, so all
						// later times count from this moment.
						BaseCpuTimeMs = NativeMonotonicTimeMs;
						BaseCpuTime = Ext.TimeExtension.MsToDateTime(BaseCpuTimeMs);
						SystemTimeTerm = ServerRealTime - DateTime.UtcNow;
						IsSynced = true;
					}
					// The callback runs on failure too, with the clock still unsynced.
					if (null != callback) {
						callback(handle);
					}
				}
			}, isNetworkTest).setTimer(15, -1).setExternalOption(isNetworkTest ? 1 : 0);
		}
	}
}

// Stand-in for the maker's framework "Ext" (root namespace): time conversions, terms, timing data and small helpers.
using System;
using System.Collections.Generic;

namespace Ext {
	/// <summary>A record with an optional start and end time in Unix milliseconds.</summary>
	public interface ITiming {
		long? timeStartAt { get; }
		long? timeEndAt { get; }
	}

	/// <summary>Something that finishes later (polled).</summary>
	public interface IWaitable {
		bool IsDone { get; }
	}

	/// <summary>A closed time window in UTC; a missing bound is DateTime.MinValue / MaxValue.</summary>
	public class Term {
		public DateTime StartAt { get; private set; }
		public DateTime EndAt { get; private set; }
		public Term(DateTime startAt, DateTime endAt) { StartAt = startAt; EndAt = endAt; }
		public bool Contains(DateTime time) { return StartAt <= time && time <= EndAt; }
	}

	public static class SystemExtension {
		/// <summary>The "no date" marker.</summary>
		public static readonly DateTime DateNone = DateTime.MinValue;
	}

	public static class TimeExtension {
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Unix milliseconds to a UTC DateTime.</summary>
		public static DateTime MsToDateTime(this long ms) { return Epoch.AddMilliseconds(ms); }
		public static DateTime MsStringToDateTime(this string ms) { return MsToDateTime(long.Parse(ms)); }

		/// <summary>DateTime to Unix milliseconds; a local time is converted to UTC first.</summary>
		public static long DateTimeToUnixTimeMs(this DateTime time) {
			if (time.Kind == DateTimeKind.Local) time = time.ToUniversalTime();
			return (long)(time - Epoch).TotalMilliseconds;
		}
		public static string DateTimeToUnixTimeMsString(this DateTime time) { return DateTimeToUnixTimeMs(time).ToString(); }

		/// <summary>The record's window, its start moved by startOffsetSec and its end by endOffsetSec; a missing
		/// bound stays open.</summary>
		public static Term ToTerm(this ITiming timing, int startOffsetSec = 0, int endOffsetSec = 0) {
			DateTime start = timing.timeStartAt.HasValue ? MsToDateTime(timing.timeStartAt.Value).AddSeconds(startOffsetSec) : DateTime.MinValue;
			DateTime end = timing.timeEndAt.HasValue ? MsToDateTime(timing.timeEndAt.Value).AddSeconds(endOffsetSec) : DateTime.MaxValue;
			return new Term(start, end);
		}
	}

	public static class MathHelper {
		/// <summary>Progress eased towards target over time: from prev, moves to target as (now - start) grows
		/// against delay seconds; never passes target.</summary>
		public static float CalculateATS(float timeStart, float delay, float target, float prev) {
			if (delay <= 0f) return target;
			float t = (UnityEngine.Time.time - timeStart) / delay;
			if (t < 0f) t = 0f; else if (t > 1f) t = 1f;
			return prev + (target - prev) * t;
		}
	}

	/// <summary>Weighted random choice: each pushed weight is one index.</summary>
	public class Probability {
		readonly List<float> weights = new List<float>();
		public void PushProbability(IEnumerable<int> list) { foreach (var w in list) weights.Add(w); }
		/// <summary>An index drawn with the pushed weights; 0 when no weight is positive.</summary>
		public int CreateProbability() {
			float sum = 0f;
			foreach (var w in weights) sum += w;
			if (sum <= 0f) return 0;
			float r = UnityEngine.Random.value * sum;
			for (int i = 0; i < weights.Count; ++i) {
				if (r < weights[i]) return i;
				r -= weights[i];
			}
			for (int i = weights.Count - 1; 0 < i; --i) if (0f < weights[i]) return i;
			return 0;
		}
	}
}

namespace Ext.Debugging {
	public static class DebugX {
		public static void LogWarning(object message, params object[] args) {
			string text = message == null ? "null" : message.ToString();
			UnityEngine.Debug.LogWarning(args != null && args.Length > 0 ? string.Format(text, args) : text);
		}
		public static void LogWarning(this Exception e) { UnityEngine.Debug.LogWarning(e == null ? "null" : e.ToString()); }
	}
}

// Stand-in for the maker's framework "Ext.String": file URIs, URL query text and number/text formatting.
using System;
using System.Globalization;

namespace Ext.String {
	public static class MakeFileUri {
		/// <summary>A local path as a file:// URI; a text that already has a scheme is returned as it is.</summary>
		public static string Rebuild(string path) {
			if (string.IsNullOrEmpty(path) || path.Contains("://")) return path;
			path = path.Replace('\\', '/');
			return path.StartsWith("/") ? "file://" + path : "file:///" + path;
		}
	}

	public static class UriQuery {
		/// <summary>The text after '?' (without a '#' fragment), or "" when the URL has no query.</summary>
		public static string ExtractQueryText(string url) {
			if (string.IsNullOrEmpty(url)) return string.Empty;
			int q = url.IndexOf('?');
			if (q < 0) return string.Empty;
			int h = url.IndexOf('#', q);
			return h < 0 ? url.Substring(q + 1) : url.Substring(q + 1, h - q - 1);
		}
	}

	public static class StringExtension {
		/// <summary>Digits grouped by a comma every groupSize digits from the right: 1234567 gives "1,234,567".</summary>
		public static string ToCommaSeparatedStringL(this long value, int groupSize = 3) {
			string digits = value < 0 ? (-(decimal)value).ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
			var sb = new System.Text.StringBuilder();
			if (value < 0) sb.Append('-');
			int size = groupSize < 1 ? digits.Length : groupSize;
			for (int i = 0; i < digits.Length; ++i) {
				if (i > 0 && (digits.Length - i) % size == 0) sb.Append(',');
				sb.Append(digits[i]);
			}
			return sb.ToString();
		}
		public static string ToCommaSeparatedStringI(this int value, int groupSize = 3) { return ToCommaSeparatedStringL(value, groupSize); }
		/// <summary>The rounded value, comma separated.</summary>
		public static string ToCommaSeparatedStringR(this double value, int groupSize = 3) { return ToCommaSeparatedStringL((long)Math.Round(value), groupSize); }

		/// <summary>value (0..1) as a percentage, cut (not rounded) to maxDecimals, at least minDecimals and
		/// minIntegerDigits shown: 0.256f gives "25%", with (1, 1) "25.6%", with spaceBeforeSign "25 %".</summary>
		public static string ToPercentStringF(this float value, int minDecimals = 0, int maxDecimals = 0, bool spaceBeforeSign = false, int minIntegerDigits = 0) {
			maxDecimals = Math.Max(Math.Max(0, minDecimals), maxDecimals);
			double scale = Math.Pow(10, maxDecimals);
			double percent = Math.Floor(value * 100.0 * scale + 1e-6) / scale;
			string format = new string('0', Math.Max(1, minIntegerDigits)) + (maxDecimals > 0 ? "." + new string('0', Math.Max(0, minDecimals)) + new string('#', maxDecimals - Math.Max(0, minDecimals)) : "");
			return percent.ToString(format, CultureInfo.InvariantCulture) + (spaceBeforeSign ? " %" : "%");
		}

		/// <summary>True when the text's length is within [min, max].</summary>
		public static bool IsValidLength(this string text, int min, int max) {
			int length = text == null ? 0 : text.Length;
			return min <= length && length <= max;
		}
	}
}

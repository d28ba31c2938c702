// Stand-in for the maker's framework "Ext.Unity3D": the component base of the game's views, a coroutine runner, the
// loading indicator counter, the 2D camera, paths and extension helpers on engine types.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ext.Unity3D {
	/// <summary>Base of the game's views. Active/Inactive and Show/Hide switch the object on and off.</summary>
	public class ManagedComponent : MonoBehaviour {
		Transform cachedTransform;
		public Transform CachedTransform { get { return cachedTransform ? cachedTransform : (cachedTransform = transform); } }

		public void Active() { gameObject.SetActive(true); }
		public void Inactive() { gameObject.SetActive(false); }
		public virtual void Show() { gameObject.SetActive(true); }
		public virtual void Hide() { gameObject.SetActive(false); }
	}

	/// <summary>Runs coroutines that belong to no view, on one hidden object kept across scenes (made again if it
	/// was destroyed).</summary>
	public static class CoroutineTaskManager {
		class Runner : MonoBehaviour { }
		static Runner runner;

		static Runner Host {
			get {
				if (!runner) {
					var go = new GameObject("CoroutineTaskManager");
					UnityEngine.Object.DontDestroyOnLoad(go);
					runner = go.AddComponent<Runner>();
				}
				return runner;
			}
		}
		public static Coroutine AddTask(IEnumerator task) { return Host.StartCoroutine(task); }
		public static void RemoveTask(Coroutine task) { if (task != null && runner) runner.StopCoroutine(task); }
	}

	/// <summary>The camera that draws the 2D UI, on an object kept across scenes.</summary>
	public static class _2DSystem {
		static Camera camera;

		public static Camera Camera {
			get {
				if (!camera) {
					var go = new GameObject("_2DSystem");
					UnityEngine.Object.DontDestroyOnLoad(go);
					camera = go.AddComponent<Camera>();
				}
				return camera;
			}
		}
		/// <summary>Sets the design size the UI is laid out for; nothing is laid out here.</summary>
		public static void Resize(int width, int height) { }
	}

	/// <summary>Lowers the render resolution by quality level: -1 is the native size, each level above 0 takes a
	/// quarter less (at least half).</summary>
	public static class ScreenReducer {
		static int nativeWidth, nativeHeight;
		public static void ResetResolution(int quality) {
			if (nativeWidth == 0) { nativeWidth = Screen.width; nativeHeight = Screen.height; }
			float scale = quality < 0 ? 1f : Math.Max(0.5f, 1f - 0.25f * quality);
			Screen.SetResolution((int)(nativeWidth * scale), (int)(nativeHeight * scale), Screen.fullScreen);
		}
	}

	public static class ImageMerger {
		/// <summary>Copies a targetW x targetH block of src (from offsetX, offsetY) into dst at targetX, targetY; rows
		/// are bottom-up as in Texture2D pixels. Parts outside either image are skipped.</summary>
		public static void SetPixels32_src32(Color32[] dstPixel, int dstWidth, int targetX, int targetY, int targetW, int targetH,
			Color32[] srcPixel, int offsetX, int offsetY, int srcWidth) {
			int dstHeight = dstPixel.Length / dstWidth, srcHeight = srcPixel.Length / srcWidth;
			for (int y = 0; y < targetH; ++y) {
				int dy = targetY + y, sy = offsetY + y;
				if (dy < 0 || dy >= dstHeight || sy < 0 || sy >= srcHeight) continue;
				for (int x = 0; x < targetW; ++x) {
					int dx = targetX + x, sx = offsetX + x;
					if (dx < 0 || dx >= dstWidth || sx < 0 || sx >= srcWidth) continue;
					dstPixel[dy * dstWidth + dx] = srcPixel[sy * srcWidth + sx];
				}
			}
		}
	}

	public static class UIExtension {
		public struct CenterLeftRight { public float posA, posB; }
		/// <summary>X positions that put a and b side by side, padding apart, centred together on 0 (pivots at the
		/// centre).</summary>
		public static CenterLeftRight CalculateCenterLeftRight(this RectTransform a, RectTransform b, float padding) {
			float wa = a.rect.width, wb = b.rect.width, total = wa + padding + wb;
			return new CenterLeftRight { posA = -total * 0.5f + wa * 0.5f, posB = total * 0.5f - wb * 0.5f };
		}
	}

	public static class UnityExtension {
		public static void Quit() { Application.Quit(); }
		public static void Destroy(this GameObject go) { UnityEngine.Object.Destroy(go); }
		/// <summary>Frees unused assets and runs the garbage collector.</summary>
		public static void UnloadUnusedAndGC() { Resources.UnloadUnusedAssets(); GC.Collect(); }
		/// <summary>A random int in [0, max).</summary>
		public static int Random(int max) { return UnityEngine.Random.Range(0, max); }

		/// <summary>The HTTP status code of a finished request ("404"), from its STATUS header; "" when there is none.</summary>
		public static string GetHttpStatus(WWW www) {
			string status;
			if (www == null || www.responseHeaders == null || !www.responseHeaders.TryGetValue("STATUS", out status) || status == null) return string.Empty;
			var parts = status.Split(' ');
			return parts.Length > 1 ? parts[1] : status;
		}

		/// <summary>Plays the default clip from the start even when it is playing; with rewind false a running play
		/// is kept where it is.</summary>
		public static void ForcePlay(this Animation animation, bool rewind = false) {
			if (animation == null) return;
			if (rewind || !animation.isPlaying) { animation.Stop(); animation.Play(); }
		}

		/// <summary>Stops the animation; rewind also puts every state back to its start.</summary>
		public static void ForceStop(this Animation animation, bool rewind = false) {
			if (animation == null) return;
			animation.Stop();
			if (rewind) foreach (AnimationState state in animation) { state.time = 0f; state.normalizedTime = 0f; }
		}
		/// <summary>on: shows the object and plays the default clip (from the start when rewind); off: stops it
		/// (rewinding when asked) and hides the object.</summary>
		public static void AnimationPlayAndShow(this Animation animation, bool on, bool rewind = true) {
			if (animation == null) return;
			if (on) {
				animation.gameObject.SetActive(true);
				if (rewind) ForceStop(animation, true);
				animation.Play();
			} else {
				ForceStop(animation, rewind);
				animation.gameObject.SetActive(false);
			}
		}

		/// <summary>0xRRGGBBAA to a colour.</summary>
		public static Color32 ToColor32(this uint rgba) {
			return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
		}
		/// <summary>Hex text "RRGGBB" or "RRGGBBAA" (a leading '#' allowed) to a colour; RRGGBB is opaque.</summary>
		public static Color32 ToColor32(this string hex) {
			hex = hex.TrimStart('#');
			uint value = Convert.ToUInt32(hex, 16);
			return ToColor32(hex.Length <= 6 ? (value << 8) | 0xFFu : value);
		}

		public static Vector2 xy(this Vector3 v) { return new Vector2(v.x, v.y); }
		public static void SetLocalPositionX(this Transform t, float x) { var p = t.localPosition; p.x = x; t.localPosition = p; }
		public static void SetLocalPositionY(this Transform t, float y) { var p = t.localPosition; p.y = y; t.localPosition = p; }
		public static void SetAnchoredPositionX(this RectTransform t, float x) { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }
		public static void SetAnchoredPositionY(this RectTransform t, float y) { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }
		public static void SetAnchoredPositionXY(this RectTransform t, float x, float y) { t.anchoredPosition = new Vector2(x, y); }
		public static void SetSizeDeltaWidth(this RectTransform t, float width) { var s = t.sizeDelta; s.x = width; t.sizeDelta = s; }
		public static void SetSizeDeltaHeight(this RectTransform t, float height) { var s = t.sizeDelta; s.y = height; t.sizeDelta = s; }
		/// <summary>Sets both anchors to one point.</summary>
		public static void SetAnchors(this RectTransform t, Vector2 anchor) { t.anchorMin = anchor; t.anchorMax = anchor; }

		static readonly Dictionary<Transform, Vector3> hiddenScales = new Dictionary<Transform, Vector3>();
		/// <summary>Hides by scaling to zero (the object stays active); ShowTransform puts the scale back.</summary>
		public static void HideTransform(this Transform t) {
			if (hiddenScales.ContainsKey(t)) return;
			hiddenScales.Add(t, t.localScale);
			t.localScale = Vector3.zero;
		}
		public static void ShowTransform(this Transform t) {
			Vector3 scale;
			if (!hiddenScales.TryGetValue(t, out scale)) return;
			hiddenScales.Remove(t);
			t.localScale = scale;
		}
	}
}

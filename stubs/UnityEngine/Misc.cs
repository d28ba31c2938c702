// Stand-in for the Unity engine: attributes, assets (textures, sprites, clips: blank, nothing is loaded),
// Resources, AsyncOperation, JsonUtility, and the rendering/animation components, which only keep their state.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute {
		/// <summary>
		/// The header text is dropped, while Unity's HeaderAttribute keeps it in its header field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute {
		/// <summary>
		/// Min and max are dropped, while Unity's RangeAttribute keeps them in its min and max
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;
		internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
	}

	// No asset files are built into this player: Resources finds nothing.
	public static class Resources {
		public static T Load<T>(string path) where T : Object { return null; }
		/// <summary>
		/// The operation is already done when it is returned, whereas Unity's unload finishes over
		/// later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public sealed class Texture2D : Texture {
		Color32[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
		public Color32[] GetPixels32(int miplevel = 0) { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors, int miplevel = 0) { pixels = (Color32[])colors.Clone(); }
		/// <summary>
		/// Does nothing here, while Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		// No image decoding here: the texture takes the size a PNG or JPEG header gives and stays blank.
		public bool LoadImage(byte[] data) {
			if (!ReadSize(data, out int w, out int h)) { width = height = 8; pixels = new Color32[64]; return false; }
			width = w; height = h; pixels = new Color32[w * h];
			return true;
		}
		internal static bool ReadSize(byte[] b, out int w, out int h) {
			w = h = 0;
			if (b == null) return false;
			if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') { w = BigEndian(b, 16, 4); h = BigEndian(b, 20, 4); return true; }
			for (int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length; i += 2 + BigEndian(b, i + 2, 2)) {
				if (b[i] != 0xFF) return false;
				if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3) { h = BigEndian(b, i + 5, 2); w = BigEndian(b, i + 7, 2); return true; }
			}
			return false;
		}
		static int BigEndian(byte[] b, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[i + k]; return v; }
	}
	public sealed class Sprite : Object {
		public Texture2D texture { get; internal set; }
	}
	public class Material : Object { }
	public sealed class AnimationClip : Object { }

	// Legacy animation: there are no clips in this player, so a play finishes at once.
	public sealed class AnimationState {
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get; set; }
	}
	public sealed class Animation : Behaviour, IEnumerable {
		public AnimationClip clip { get; set; }
		public AnimationState this[string name] { get { return null; } }
		public bool isPlaying { get { return false; } }
		public bool Play() { return false; }
		public bool Play(string name) { return false; }
		public void Stop() { }
		public IEnumerator GetEnumerator() { yield break; }
	}

	public struct AnimatorStateInfo {
		public float normalizedTime { get; internal set; }
	}
	public sealed class Animator : Behaviour {
		AnimatorStateInfo state;
		public float speed { get; set; } = 1f;
		public static int StringToHash(string name) {
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
		/// <summary>
		/// Only the start time is kept, read back by GetCurrentAnimatorStateInfo for any layer, and
		/// stateNameHash and layer are ignored, whereas Unity switches the layer to that state.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			state.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
	}

	public sealed class ParticleSystem : Component {
		public Color startColor { get; set; } = Color.white;
	}
	public enum RenderMode { ScreenSpaceCamera = 1 }
	public sealed class Camera : Behaviour { }
	public sealed class Canvas : Behaviour {
		internal override bool NeedsRectTransform { get { return true; } }
		public int sortingOrder { get; set; }
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
	}
	public sealed class CanvasGroup : Component {
		public float alpha { get; set; } = 1f;
	}
	public sealed class CanvasRenderer : Component {
		float alpha = 1f;
		public void SetAlpha(float a) { alpha = a; }
		public float GetAlpha() { return alpha; }
	}
	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}
	public sealed class BoxCollider : Collider { }
	public class Collider2D : Behaviour { }
	public sealed class BoxCollider2D : Collider2D { public Vector2 offset; public Vector2 size; }

	public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

	// Immediate-mode GUI draws nothing here: no button is ever pressed.
	public static class GUI {
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
	}

	// Writes the fields Unity serialises (public or [SerializeField]) of the object, nested objects and lists too.
	public static class JsonUtility {
		public static string ToJson(object obj) { return ToJson(obj, false); }
		/// <summary>
		/// prettyPrint is never read, so the text is always compact, whereas Unity indents it when
		/// prettyPrint is true.
		/// </summary>
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj);
			return sb.ToString();
		}
		static void WriteObject(StringBuilder sb, object obj) {
			sb.Append('{');
			bool first = true;
			for (var t = obj.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, f.Name);
					sb.Append(':');
					WriteValue(sb, f.GetValue(obj));
				}
			sb.Append('}');
		}
		static void WriteValue(StringBuilder sb, object v) {
			switch (v) {
				case null: sb.Append("null"); break;
				case string s: WriteString(sb, s); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case Enum e: sb.Append(Convert.ToInt64(e)); break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
				case IConvertible c when v.GetType().IsPrimitive: sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
				case Object o: sb.Append("{\"instanceID\":").Append(o.GetInstanceID()).Append('}'); break;
				case IEnumerable list:
					sb.Append('[');
					bool first = true;
					foreach (var x in list) { if (!first) sb.Append(','); first = false; WriteValue(sb, x); }
					sb.Append(']');
					break;
				// Any other class value is written field by field whatever its attributes, while
				// Unity writes a custom class field only when its type is marked [Serializable].
				default: WriteObject(sb, v); break;
			}
		}
		static void WriteString(StringBuilder sb, string s) {
			sb.Append('"');
			foreach (char c in s) {
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			sb.Append('"');
		}
	}
}

namespace UnityEngine.Assertions {
	public static class Assert { }
}

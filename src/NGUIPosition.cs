using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Maps screen positions (pixels, origin bottom-left) to the local space of the NGUI root, whose
	/// layout is the reference size set in Setup, centred, scaled to fit the screen height.
	/// </summary>
	public static class NGUIPosition
	{
		public static float Height { get; private set; }

		public static void Setup(float width, float height)
		{
			Height = height;
		}

		public static Vector2 TouchPosToNGUILocalPos(Vector2 pos)
		{
			// Example: on a 1920x1080 screen with a 640 high layout, (960, 540) maps to (0, 0) and
			// the top edge to y = 320.
			float scale = (0 < Screen.height) ? Height / Screen.height : 1.0f;
			return new Vector2((pos.x - Screen.width * 0.5f) * scale, (pos.y - Screen.height * 0.5f) * scale);
		}
	}
}

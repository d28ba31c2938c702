/*
 * Sizes and places up to four bars around the fixed design rectangle screenSize, so that a screen
 * whose aspect differs from it is filled either at the sides or at the top and bottom. Awake calls
 * UpdateScreenSize, which compares the two aspect ratios and shows only the left/right pair or
 * only the top/bottom pair. It then computes bar thickness and length and calls DoUpdate to apply
 * them. The Get methods report the size of a visible bar minus 10.
 */
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class Bezel : View
	{
		public static Bezel Instance { get; private set; } = null;
		// 有効フラグ
		[SerializeField]
		protected bool useLeft = false;
		[SerializeField]
		protected bool useTop = false;
		[SerializeField]
		protected bool useRight = false;
		[SerializeField]
		protected bool useBottom = false;
		// ベゼル
		[SerializeField]
		protected Image left = null;
		[SerializeField]
		protected Image top = null;
		[SerializeField]
		protected Image right = null;
		[SerializeField]
		protected Image bottom = null;
		// 画面サイズ
		[SerializeField]
		protected Rect screenSize = Rect.MinMaxRect(-320f, -240f, 320f, 240f);
		// ベゼルサイズ
		[SerializeField]
		protected int bezelMinSize = 1000;
		[SerializeField]
		protected int bezelMaxSize = 2100;

		/// <summary>
		/// Side bars are bezelMinSize wide and bezelMaxSize tall, and top/bottom bars are the
		/// reverse. Each bar is aligned to the matching edge of screenSize. A bar is skipped unless
		/// its use flag is set and its image is assigned.
		/// </summary>
		public void DoUpdate()
		{
			// サイズ設定
			if (useLeft && left) {
				var rectTransform = left.rectTransform;
				rectTransform.SetSize(new Vector2(bezelMinSize, bezelMaxSize));
				// ポジション更新
				rectTransform.SetRightPosition(new Vector2(screenSize.xMin, 0f));
			}
			if (useTop && top) {
				var rectTransform = top.rectTransform;
				rectTransform.SetSize(new Vector2(bezelMaxSize, bezelMinSize));
				// ポジション更新
				rectTransform.SetBottomPosition(new Vector2(0, screenSize.yMax));
			}
			if (useRight && right) {
				var rectTransform = right.rectTransform;
				rectTransform.SetSize(new Vector2(bezelMinSize, bezelMaxSize));
				// ポジション更新
				rectTransform.SetLeftPosition(new Vector2(screenSize.xMax, 0f));
			}
			if (useBottom && bottom) {
				var rectTransform = bottom.rectTransform;
				rectTransform.SetSize(new Vector2(bezelMaxSize, bezelMinSize));
				// ポジション更新
				rectTransform.SetTopPosition(new Vector2(0f, screenSize.yMin));
			}
		}

		void Awake()
		{
			Instance = this;
			UpdateScreenSize();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		// 画面の回転に合わせてベゼルの更新処理を実行する
		public void UpdateScreenSize()
		{
			var nowWidth = (float)Screen.width;
			var nowHeight = (float)Screen.height;
			var nowRate = nowWidth / nowHeight;
			var currentRate = screenSize.width / screenSize.height;
			// nowIsVertical is true when the screen is wider than screenSize; then left and right
			// are shown, otherwise top and bottom. Visibility ignores the use flags.
			var nowIsVertical = currentRate < nowRate;
			// 表示の有効設定
			if (left) {
				left.gameObject.SetActive(nowIsVertical);
			}
			if (top) {
				top.gameObject.SetActive(!nowIsVertical);
			}
			if (right) {
				right.gameObject.SetActive(nowIsVertical);
			}
			if (bottom) {
				bottom.gameObject.SetActive(!nowIsVertical);
			}
			var suppleRect = nowIsVertical ? screenSize.height : screenSize.width;
			if (!nowIsVertical) {
				nowRate = nowHeight / nowWidth;
				currentRate = screenSize.height / screenSize.width;
			}
			// Half of the aspect excess, measured against the design rect's other side. With the
			// default 640x480 rect and a 1920x1080 screen, 1.778 vs 1.333 gives a rate of 0.222,
			// so the thickness is 480*0.222+4 = 110 after truncation and the length is 484. For a
			// 480x640 screen the ratios flip to 1.333 vs 0.75, giving 640*0.292+4 = 190 and 644.
			// The thickness is never below 10.
			var suppleRate = (nowRate - currentRate) * 0.5f;
			bezelMinSize = (int)Mathf.Max((suppleRect * suppleRate + 4), 10f);
			bezelMaxSize = (int)(nowIsVertical ? screenSize.height : screenSize.width) + 4;
			DoUpdate();
		}
		// サイズ取得
		public float GetLeftWidth()
		{
			// Returns 0 for an inactive bar or one 10 units or thinner, so for example a 110-wide
			// left bar reports 100. Unlike DoUpdate, these getters do not check for a missing
			// image.
			if (left.gameObject.activeInHierarchy == true && left.rectTransform.GetWidth() > 10f) {
				return left.rectTransform.GetWidth() - 10f;
			}
			return (0f);
		}
		// サイズ取得
		public float GetTopHeight()
		{
			if (top.gameObject.activeInHierarchy == true && top.rectTransform.GetHeight() > 10f) {
				return top.rectTransform.GetHeight() - 10f;
			}
			return (0f);
		}
		// サイズ取得
		public float GetRightWidth()
		{
			if (right.gameObject.activeInHierarchy == true && right.rectTransform.GetWidth() > 10f) {
				return right.rectTransform.GetWidth() - 10f;
			}
			return (0f);
		}
		// サイズ取得
		public float GetBottomHeight()
		{
			if (bottom.gameObject.activeInHierarchy == true && bottom.rectTransform.GetHeight() > 10f) {
				return bottom.rectTransform.GetHeight() - 10f;
			}
			return (0f);
		}
	}
}

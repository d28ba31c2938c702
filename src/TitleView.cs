/*
 * Drives the title scene through three parts: intro, loading and main. Each part is a set of
 * GameObjects switched on and off. Start hides them all, so nothing shows until a caller turns a
 * part on. The loading gauge needs StartLoadingGauge before UpdateLoadingGauge, which only ever
 * moves the gauge forward. OnNewGame sends the NewGame event up through the SceneView event path.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.String;
using Ext.Unity3D;

namespace Quaretra
{
	public class TitleView : SceneView
	{
		[SerializeField]
		GameObject introBase;
		[SerializeField]
		GameObject titleOpenBase;
		[SerializeField]
		GameObject titleAniBase;
		[SerializeField]
		Animation titleAnim;
		[SerializeField]
		Animator openAnimator;
		[SerializeField]
		GameObject twinkleBase;
		[SerializeField]
		GameObject logoAniBase;
		[SerializeField]
		GameObject loadingBase;
		[SerializeField]
		TipView tip;
		[SerializeField]
		Image loadingGauge;
		[SerializeField]
		Text downloadWaitText;
		[SerializeField]
		Text downloadText;
		[SerializeField]
		Text downloadPercent;
		[SerializeField]
		Text updatingText;
		[SerializeField]
		Text updatingPercent;
		[SerializeField]
		Text loadingText;
		[SerializeField]
		GameObject mainBase;
		[SerializeField]
		Text touchToStart;
		[SerializeField]
		Text version;
		[SerializeField]
		GameObject gaugeValue;
		[SerializeField]
		Text downloadPercentText;

		/// <summary>
		/// Set to -1 by StartLoadingGauge, so the first update draws even at progress 0.
		/// </summary>
		float curProgress;
		/// <summary>
		/// The gauge's full width in local units, used to place the marker and percent text.
		/// </summary>
		readonly float widthValue = 566;

		void Start()
		{
			HideIntro();
			HideLoading();
			HideMain();
			HideVersion();
		}

		public enum EventType
		{
			NewGame,
		}

		public enum LoadingType
		{
			Download,
			Updating,
			Loading,
		}

		public bool IsOpenAnimCompleted
		{
			// True once the current state on layer 0 has played past its end at least once.
			// normalizedTime goes over 1 only after a full pass.
			get { return openAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1; }
		}

		public bool IsShowTitleIntro { get { return introBase.activeSelf; } }

		// Intro Part -----------------------------------------
		public bool IsTitleAnimCompleted { get { return !titleAnim.isPlaying; } }
		/// <summary>
		/// Turns on titleOpenBase. HideIntro does not turn it off again, and turns off titleAniBase
		/// instead.
		/// </summary>
		public void ShowIntro()
		{
			this.introBase.SetActive(true);
			this.titleOpenBase.SetActive(true);
		}

		public void HideIntro()
		{
			this.introBase.SetActive(false);
			this.titleAniBase.SetActive(false);
		}

		public void ShowTitleAni()
		{
			this.titleAniBase.SetActive(true);
		}

		// Loading Part -----------------------------------------
		public TipView Tip { get { return tip; } }

		public Text DownloadWaitText { get { return downloadWaitText; } }
		public Text DownloadText { get { return downloadText; } }
		public Text UpdatingText { get { return updatingText; } }
		public Text LoadingText { get { return loadingText; } }

		/// <summary>
		/// Shows only the twinkle and logo parts for every loadingType. The gauge panel comes up in
		/// StartLoadingGauge.
		/// </summary>
		public void ShowLoading(LoadingType loadingType)
		{
			this.twinkleBase.SetActive(true);
			this.logoAniBase.SetActive(true);
		}

		public void HideLoading()
		{
			this.loadingBase.SetActive(false);
			this.twinkleBase.SetActive(false);
			this.logoAniBase.SetActive(false);
		}

		public void StartLoadingGauge()
		{
			this.loadingBase.SetActive(true);
			this.loadingGauge.fillAmount = 0;
			this.curProgress = -1;
		}

		public void UpdateLoadingGauge(float progress)
		{
			// Values outside 0 to 1 are pinned, so 1.4 draws as a full gauge.
			progress = Mathf.Clamp01(progress);

			// A smaller or equal value is ignored, so the gauge never moves back between resets.
			if (curProgress < progress)
			{
				this.loadingGauge.fillAmount = progress;
				// At progress 0.5 the marker goes to x 283, and the percent text goes to 285
				// below.
				this.gaugeValue.transform.SetLocalPositionX(widthValue * loadingGauge.fillAmount);
				this.curProgress = progress;
				this.downloadPercentText.text = this.curProgress.ToPercentStringF(0, 0, false, 0);
				this.downloadPercentText.transform.SetLocalPositionX((widthValue * loadingGauge.fillAmount)+2);
			}
		}
		// ----------------------------------------- Loading Part

		// Main Part -----------------------------------------
		public void ShowMain()
		{
			this.mainBase.SetActive(true);
		}

		public void HideMain()
		{
			this.mainBase.SetActive(false);
		}

		public bool IsShowVersion { get { return this.version.gameObject.activeSelf; } }

		public void ShowVersion(string text)
		{
			this.version.text = text;
			this.version.gameObject.SetActive(true);
		}

		public void HideVersion()
		{
			this.version.gameObject.SetActive(false);
		}

		public void OnNewGame()
		{
			DoEvent(EventType.NewGame, null);
		}
		// ----------------------------------------- Main Part
	}
}

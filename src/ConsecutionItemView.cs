/*
 * Shows one day of a consecutive-reward track: its x position, day label, reward icon and
 * quantity, and a normal or checked state. Callers fill a Param from GetParam and pass it to
 * Refresh, which places the item and calls RefreshReward and RefreshState. PlayCheckEffect stores
 * a completion callback and starts the check animation; OnTask waits for that animation to end,
 * then resets the reward scale and runs the callback once.
 */
namespace Quaretra {
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.String;
using Ext.Async;
using Ext.Unity3D.UI;

public class ConsecutionItemView : View {
	public enum STATE {
		Normal,
		Checked
	}

	/// <summary>
	/// Input to Refresh; Dispose resets every field to its default so one instance can be refilled.
	/// </summary>
	public class Param : IDisposable {
		public float position = 0f;
		public STATE state = STATE.Normal;
		public short day = 0;
		public short icon = 0;
		public IconType iconType = IconType.Normal;
		public Ext.Unity3D.Cdn.WWWFile.DownloadPath iconDownloadPath = null;
		public int iconQuantity  = 0;
		public Color32 productTextColor = new Color32();
		public void Dispose()
		{
			position = 0f;
			state = STATE.Normal;
			day = 0;
			icon = 0;
			iconType = IconType.Normal;
			iconDownloadPath = null;
			iconQuantity = 0;
			productTextColor = new Color32();
		}
	}

	STATE state = STATE.Normal;
	public STATE State { get { return state; } }

	[SerializeField] RectTransform rectTransform = null;
	public RectTransform CachedRectTransform { get { return rectTransform; } }

	[SerializeField] AnimationClips anim = null;
	public AnimationClips Anim { get { return anim; } }

	[SerializeField] Text day = null;

	[SerializeField] RectTransform reward = null;
	[SerializeField, Range(0f, 1f)] float rewardAlpha = 1f;
	[SerializeField] Vector3 defaultRewardScale = new Vector3(1f, 1f, 1f);
	[SerializeField] CanvasGroup rewardCanvasGroup = null;
	[SerializeField] RawImage rewardImage = null;
	[SerializeField] Text rewardText = null;

	[SerializeField] Image badge = null;
	[SerializeField] Text badgeText = null;

	[SerializeField] RectTransform check = null;

	[SerializeField] RectTransform effect = null;

	System.Action completeCallback = null;

	int dayValue = 0;
	public int DayValue { get { return dayValue;} }

	void Awake()
	{
		// Reward, check mark and effect start hidden; the reward appears only once a download path
		// is supplied or the check effect plays.
		reward.gameObject.SetActive(false);
		check.gameObject.SetActive(false);
		effect.gameObject.SetActive(false);
	}


	Param bufferData = null;

	public Param GetParam()
	{
		// Only one Param is ever kept: each call resets and returns the same instance, so a Param
		// from an earlier call is cleared too.
		if (null == bufferData)
			return bufferData = new Param();
		else
		{
			bufferData.Dispose();
			return bufferData;
		}
	}

	public void Refresh(Param p)
	{
		if (null == p)
			return;

		CachedTransform.SetLocalPositionX(p.position);

		// Rich text renders the "Days" suffix at size 20 after the number, e.g. "7 Days".
		day.text = $"{p.day} <size=20>Days</size>";
		this.dayValue = p.day;

		RefreshReward(p);

		RefreshState(p.state);
	}


	public void RefreshState(STATE state)
	{
		this.state = state;
		check.gameObject.SetActive(false);

		switch(state)
		{
			case STATE.Normal:
				rewardCanvasGroup.alpha = 1f;
				check.gameObject.SetActive(false);
				break;
			case STATE.Checked:
				// A checked item dims its reward to rewardAlpha and shows the check mark.
				rewardCanvasGroup.alpha = rewardAlpha;
				check.gameObject.SetActive(true);
				break;
		}
	}

	void RefreshReward(Param p)
	{
		// With no download path the reward keeps whatever visibility it had.
		if (null == p.iconDownloadPath)
			return;

		reward.gameObject.SetActive(true);
		WWWManaged.SetCdnTexture(rewardImage, p.iconDownloadPath, null, null, true);
		rewardText.gameObject.SetActive(false);
		badge.gameObject.SetActive(false);

		// Only Normal and Card icons show a quantity; other types show the image alone, yet still
		// get the text color.
		switch(p.iconType)
		{
			case IconType.Normal:
			case IconType.Card:
				rewardText.gameObject.SetActive(true);
				rewardText.text = p.iconQuantity.ToCommaSeparatedStringI();
				break;
		}
		rewardText.color = p.productTextColor;
	}

	public void PlayCheckEffect(System.Action callback = null)
	{
		this.completeCallback = callback;

		reward.gameObject.SetActive(true);
		anim.Ani.ForcePlay(true);
	}

	IEnumerator OnTask(CancellableSignal signal)
	{
		WaitForEndOfFrame wfef = new WaitForEndOfFrame();

		// Checks once per frame, after rendering, until the animation stops.
		do {
			yield return wfef;

			//	취소되었다면, 종료
			if (CancellableSignal.IsCanceled(signal))
				yield break;

		} while (anim.Ani.isPlaying);

		reward.localScale = defaultRewardScale;

		if (null != completeCallback)
			completeCallback();

		// Cleared so the callback runs at most once per PlayCheckEffect.
		completeCallback = null;
	}
}
}

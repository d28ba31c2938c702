/*
 * On each pointer click, fades the effect image's alpha up to alphaValue over fadeInTime. A
 * coroutine, timed on unscaled time from the same click, then snaps the alpha to zero after
 * fadeOutTime seconds. OnEnable zeroes the alpha so the effect starts hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ext.Unity3D;

public class ButtonClickEffect : ManagedComponent, IPointerClickHandler
{
	[SerializeField]
	private Image effectImage;

	[SerializeField]
	private float alphaValue;

	[SerializeField]
	private float fadeInTime;

	[SerializeField]
	private float fadeOutTime;

	private float fadeTime = 0f;

	private void OnEnable()
	{
		effectImage.canvasRenderer.SetAlpha(0);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		effectImage.CrossFadeAlpha(alphaValue, fadeInTime, true);
		CoroutineTaskManager.AddTask(
			Fade(
				fadeOutTime, 
				() => {
					effectImage.CrossFadeAlpha(0, 0f, true);
				}
			)
		);
	}

	private IEnumerator Fade(float time, System.Action resultCallback)
	{
		WaitForEndOfFrame wfef = new WaitForEndOfFrame();
		// A time of exactly 0 skips the wait, so the callback resets the alpha on the coroutine's
		// first step.
		if (0f != time)
		{
			fadeTime = 0;
			while (fadeTime < time)
			{
				fadeTime += Time.unscaledDeltaTime;
				yield return wfef;
			}
		}

		if (null != resultCallback)
			resultCallback();
	}
}

/*
 * Runs the card pack opening screen. Open shows the view with pack and light sprites picked by
 * index, selects the glow matching the card grade, and starts the looping idle clip. A touch plays
 * the sound listener and switches to the open clip. A coroutine then waits for that clip to finish
 * and calls the next callback with false. Close clears that callback, so a coroutine still running
 * after Close ends without calling it.
 */
namespace Quaretra {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Ext;
	using Ext.Unity3D;
	using Ext.Unity3D.UI;
	using Ext.Async;
	using Ext.String;
	using System;
	using Ext.Unity3D.Cdn;

	public class OpenCardPackView : View {

		private enum PackType {
			Normal,
			Premium,
			Ruby,
		}

		private enum AnimType {
			Loop,
			Open,
		}

		[SerializeField]
		private PackType type;
		[SerializeField]
		private AnimationClips anim;
		[SerializeField]
		private Image pack;
		[SerializeField]
		private SpritesComponent packSprites;
		[SerializeField]
		private Image light;
		[SerializeField]
		private SpritesComponent lightSprites;
		[SerializeField]
		private RectTransform lightS;
		[SerializeField]
		private RectTransform lightR;
		[SerializeField]
		private Image fraction;
		[SerializeField]
		private ExpandButton btnTouch;

		private AnimType state;

		// ========================================
		public bool IsLoop {
			get {
				return this.state == AnimType.Loop;
			}
		}

		private System.Action<bool> nextCallback;
		private Action soundListener;
		public void Open(System.Action<bool> nextCallback, int packSpriteIndex, string touchText, CardGrade grade, Action soundListener) {
			this.nextCallback = nextCallback;
			this.soundListener = soundListener;
			this.gameObject.SetActive(true);
			this.pack.sprite = this.packSprites.GetSprite(packSpriteIndex);
			this.pack.SetNativeSize();
			this.light.sprite = this.lightSprites.GetSprite(packSpriteIndex);
			this.light.SetNativeSize();
			// Grade R shows only lightR, grade S shows only lightS, and every other grade shows
			// the plain light.
			switch(grade) {
			case CardGrade.R: {
					this.light.gameObject.SetActive(false);
					this.lightS.gameObject.SetActive(false);
					this.lightR.gameObject.SetActive(true);
					break;
				}
			case CardGrade.S: {
					this.light.gameObject.SetActive(false);
					this.lightS.gameObject.SetActive(true);
					this.lightR.gameObject.SetActive(false);
					break;
				}
			default: {
					this.light.gameObject.SetActive(true);
					this.lightS.gameObject.SetActive(false);
					this.lightR.gameObject.SetActive(false);
					break;
				}
			}
			// Only Normal packs set the fraction image, reusing the same pack sprite index; other
			// pack types leave it unchanged.
			switch(this.type) {
			case PackType.Normal:
				this.fraction.sprite = this.packSprites.GetSprite(packSpriteIndex);
				this.fraction.SetNativeSize();
				break;
			}

			this.btnTouch.interactable = true;
			this.btnTouch.Text = touchText;
			this.SetState(AnimType.Loop);
		}

		IEnumerator OnOpenTask() {
			// The signal counts as cancelled once this object is destroyed, since a destroyed
			// Unity object compares equal to null.
			var signal = new CancellableSignal(() => this == null);
			this.light.gameObject.SetActive(true);
			this.lightS.gameObject.SetActive(false);
			this.lightR.gameObject.SetActive(false);
			// The do-while yields one frame before its first isPlaying check, which gives the
			// just-started open clip a frame to begin.
			do {
				yield return null;
				if (CancellableSignal.IsCanceled(signal)) {
					yield break;
				}
			} while (this.anim.Ani.isPlaying);

			// The callback is cleared after it runs, so it fires at most once for each Open.
			if (this.nextCallback != null) {
				this.nextCallback(false);
				this.nextCallback = null;
			}
		}

		private void SetState(AnimType state) {
			this.state = state;

			switch (state) {
			case AnimType.Loop:
				this.anim.SetClip(AnimType.Loop);
				this.anim.Ani.ForcePlay();
				this.btnTouch.interactable = true;
				break;
			case AnimType.Open:
				this.anim.SetClip(AnimType.Open);
				this.anim.Ani.ForcePlay();
				this.btnTouch.interactable = false;
				// The coroutine started here is what later calls nextCallback once the open clip
				// has stopped playing.
				CoroutineTaskManager.AddTask(this.OnOpenTask());
				break;
			}
		}

		public void Close() {
			// Clearing the callback before hiding stops a pending OnOpenTask from advancing the
			// flow after Close.
			this.nextCallback = null;
			this.gameObject.SetActive(false);
		}
		public void OnTouch() {
			if(this.soundListener != null) {
				this.soundListener();
			}
			this.SetState(AnimType.Open);
		}

	}
}

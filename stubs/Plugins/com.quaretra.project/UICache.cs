// Stand-in for the maker's UICache (com.quaretra.project.ngui): a serialized handle to a scene
// object that caches its transform, sprite and legacy animation, and shows or hides it with its
// animation. Nothing is drawn.
using UnityEngine;

namespace com.quaretra.project.ngui
{
	[System.Serializable]
	public class UICache
	{
		public GameObject gameObject;
		public Transform transform { get; private set; }
		public UISprite sprite { get; private set; }
		public Animation animation { get; private set; }
		public AnimationState defaultAnimState { get; private set; }

		public static implicit operator bool(UICache cache)
		{
			return null != cache && cache.gameObject;
		}

		public void Rebuild(GameObject go, bool visible = true)
		{
			gameObject = go;
			transform = go ? go.transform : null;
			sprite = go ? go.GetComponent<UISprite>() : null;
			animation = go ? go.GetComponent<Animation>() : null;
			defaultAnimState = (animation && animation.clip) ? animation[animation.clip.name] : null;
			if (go) go.SetActive(visible);
		}

		public void Rebuild(bool visible)
		{
			Rebuild(gameObject, visible);
		}

		public void ChangeAnimByClipAndState(AnimationClip clip, AnimationState state)
		{
			if (animation) animation.clip = clip;
			defaultAnimState = state;
		}

		/** Shows the object and plays its animation from the start, or stops and hides it. */
		public void AnimationPlayAndShow(bool show = true, bool rewind = true)
		{
			if (!gameObject) return;
			gameObject.SetActive(show);
			if (!animation) return;
			if (show) {
				if (rewind && null != defaultAnimState) defaultAnimState.normalizedTime = defaultAnimState.time = 0f;
				animation.Play();
			}
			else {
				animation.Stop();
			}
		}

		/** Hides the object once its animation has ended. */
		public void AnimationAutoHide()
		{
			if (gameObject && gameObject.activeSelf && !(animation && animation.isPlaying)) {
				gameObject.SetActive(false);
			}
		}
	}
}

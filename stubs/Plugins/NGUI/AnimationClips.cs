// Stand-in for the AnimationClips component (a legacy Animation with a list of clips to switch
// between and an animation-event listener): it keeps the chosen clip and the listener; no clip
// plays here, so no event comes.
using System;
using UnityEngine;

public class AnimationClips : MonoBehaviour
{
	public Animation Ani;
	public AnimationClip[] AniClips = new AnimationClip[0];

	public event Action<int> EventListener;

	public void SetClip(int index)
	{
		Ani.clip = AniClips[index];
	}

	public void SetClip<T>(T key) where T : struct, IConvertible
	{
		SetClip(Convert.ToInt32(key));
	}

	public void RemoveAllEvents()
	{
		EventListener = null;
	}
}

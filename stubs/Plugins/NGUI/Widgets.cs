// Stand-in for the NGUI extension widgets of the in-game scene (colour helpers and gauges): they
// keep their values, run their timed values, and draw nothing.
using UnityEngine;

public class UISpriteColor : MonoBehaviour
{
	public Color Color = Color.white;
	public float Alpha = 1f;
	public float ForceAlpha = 1f;
	public bool IsInited { get; private set; }

	public void Init()
	{
		IsInited = true;
	}

	public void ForceUpdate(Color color)
	{
		Color = color;
	}
}

public class UISpriteColorGroup : MonoBehaviour
{
	public bool IsInited { get; private set; }

	public void Init()
	{
		IsInited = true;
	}
}

public class UISpriteFrame : MonoBehaviour
{
	public bool IsInited { get; private set; }

	public void Init()
	{
		IsInited = true;
	}
}

public class UIPolySprite : UISprite
{
	/** Takes the UV rect of the current sprite within its atlas texture: nothing is drawn with it here. */
	public void SetUV()
	{
	}
}

public class UIFrameAnimationGauge : MonoBehaviour
{
	public float Value;
	public int FrameCount = 1;
	public bool IsPlaying { get; private set; }
	public int Frame { get; private set; }

	public void Play(int frame)
	{
		Frame = frame;
		IsPlaying = true;
	}

	public void Stop()
	{
		IsPlaying = false;
	}

	/** Steps the frame animation by one frame while it plays. */
	public void Animate()
	{
		if (IsPlaying && 0 < FrameCount) Frame = (Frame + 1) % FrameCount;
	}
}

/** Moves Value to a target over Duration seconds. */
public class UIGaugeNormalizedAction : MonoBehaviour
{
	public enum ACTION_STATE { Stop, Play }

	public float Duration = 0.3f;
	public float Value;
	public ACTION_STATE State { get; private set; }

	float from, to, startTime;

	public void Set(float value)
	{
		Value = value;
		State = ACTION_STATE.Stop;
	}

	/** Starts the move; false when the value is already there. */
	public bool Play(float target, float now)
	{
		if (target == Value || 0f >= Duration) {
			Set(target);
			return false;
		}
		from = Value;
		to = target;
		startTime = now;
		State = ACTION_STATE.Play;
		return true;
	}

	public void Update_(float now)
	{
		if (ACTION_STATE.Play != State) return;
		float t = (now - startTime) / Duration;
		if (1f <= t) {
			Set(to);
		}
		else {
			Value = from + (to - from) * t;
		}
	}
}

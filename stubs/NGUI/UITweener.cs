// Stand-in for NGUI: tweens (alpha, scale) that move their value over their duration while enabled.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut }
	public enum Style { Once, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool steeperCurves;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;

	float factor;           // 0 = from, 1 = to
	float direction = 1f;   // 1 forward, -1 reverse
	float delayLeft;
	bool started;

	public void PlayForward() { Play(true); }

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction; the delay counts again.</summary>
	public void ResetToBeginning()
	{
		started = false;
		factor = direction < 0f ? 1f : 0f;
		Sample();
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			started = true;
			delayLeft = delay;
		}
		if (delayLeft > 0f)
		{
			delayLeft -= dt;
			return;
		}

		factor += direction * (duration > 0f ? dt / duration : 1f);
		bool finished = false;
		if (style == Style.PingPong)
		{
			if (factor > 1f) { factor = 2f - factor; direction = -direction; }
			else if (factor < 0f) { factor = -factor; direction = -direction; }
		}
		else if (direction > 0f ? factor >= 1f : factor <= 0f)
		{
			factor = Mathf.Clamp(factor, 0f, 1f);
			finished = true;
		}
		Sample();
		if (finished)
			enabled = false;
	}

	void Sample()
	{
		float f = factor;
		if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		OnUpdate(f);
	}

	/// <summary>Applies the tween at f (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float f);
}

/// <summary>Fades the widget on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
			w.alpha = from + (to - from) * f;
	}
}

/// <summary>Scales its object's transform.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = new Vector3(1f, 1f, 1f);
	public Vector3 to = new Vector3(1f, 1f, 1f);

	protected override void OnUpdate(float f)
	{
		transform.localScale = new Vector3(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f, from.z + (to.z - from.z) * f);
	}
}

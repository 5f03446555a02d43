// Stand-in for NGUI's tweens, which are absent: behaviours updated each frame (in real time, as NGUI's
// default) that move their value from `from` to `to` over `duration` after `delay`, with their method
// (linear, ease, bounce) and style (once, loop, ping-pong). Written from the game's calls.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	bool started;
	float startTime;
	float factor;
	float direction = 1f;

	void Update()
	{
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!started) { started = true; startTime = now + delay; }
		if (now < startTime) return;
		float delta = ignoreTimeScale ? PlayerLoop.frameLength : Time.deltaTime;
		factor += (duration > 0f ? delta / duration : 1f) * direction;

		if (style == Style.Loop) {
			if (factor > 1f) factor -= Mathf.Floor(factor);
		} else if (style == Style.PingPong) {
			if (factor > 1f) { factor = 1f - (factor - Mathf.Floor(factor)); direction = -direction; }
			else if (factor < 0f) { factor = -factor; factor -= Mathf.Floor(factor); direction = -direction; }
		}

		if (style == Style.Once && (factor > 1f || factor < 0f)) {
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			// Finishing only disables the tween. NGUI's tweener also calls its finish callbacks
			// (onFinished and the event receiver's callWhenFinished), which this stub lacks.
			enabled = false;
		} else Sample(factor, false);
	}

	public void Sample(float f, bool isFinished)
	{
		float v = Mathf.Clamp01(f);
		if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
		else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (method == Method.EaseInOut) v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI);
		else if (method == Method.BounceIn) v = Bounce(v);
		else if (method == Method.BounceOut) v = 1f - Bounce(1f - v);
		OnUpdate(v, isFinished);
	}

	static float Bounce(float v)
	{
		if (v < 0.363636f) return 7.5685f * v * v;
		if (v < 0.727272f) { v -= 0.545454f; return 7.5685f * v * v + 0.75f; }
		if (v < 0.90909f) { v -= 0.818181f; return 7.5685f * v * v + 0.9375f; }
		v -= 0.9545454f; return 7.5685f * v * v + 0.984375f;
	}

	// back to the start of the direction it plays in
	public void Reset()
	{
		started = false;
		factor = direction > 0f ? 0f : 1f;
		Sample(factor, false);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.started = false;
		tw.duration = duration;
		tw.factor = 0f;
		tw.direction = 1f;
		tw.style = Style.Once;
		tw.enabled = true;
		return tw;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from * (1f - f) + to * f; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Begin<TweenScale>(go, duration);
		tw.from = go.transform.localScale;
		tw.to = scale;
		return tw;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f, bool isFinished)
	{
		UIWidget w = GetComponent<UIWidget>();
		// Only a widget is tinted here, and without one nothing changes. NGUI's TweenColor also
		// colours a renderer's material or a light on the object.
		if (w != null) w.color = Color.Lerp(from, to, f);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		tw.from = w != null ? w.color : Color.white;
		tw.to = color;
		return tw;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f, bool isFinished)
	{
		float a = Mathf.Lerp(from, to, f);
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) { Color c = w.color; c.a = a; w.color = c; }
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = a;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(from * (1f - f) + to * f); }
}

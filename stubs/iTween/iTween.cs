// Stand-in for iTween: MoveTo, ValueTo and AudioTo tweens driven by a Hashtable, with "onupdate"/"oncomplete" by SendMessage.
using System.Collections;
using UnityEngine;

/// <summary>
/// One tween on its object: waits "delay", then moves linearly (every ease type counts as linear) over
/// "time" (or distance / "speed" for MoveTo), sends "onupdate" each frame and "oncomplete" at the end,
/// then removes itself. A tween that starts stops the running tweens of the same kind on the object.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { easeInOutQuad }

	enum Kind { Move, Value, Audio }

	Kind kind;
	Hashtable args;
	float clock, delay, time;
	bool started, done;
	Vector3 fromPos, toPos;
	float fromValue, toValue;
	AudioSource source;
	float fromVolume, toVolume;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, Kind.Audio, args); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
			return;
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args)
			lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = lower;
		t.delay = t.Float("delay", 0f);
		t.time = t.Float("time", 1f);
	}

	float Float(string key, float def)
	{
		object v = args[key];
		return v == null ? def : System.Convert.ToSingle(v);
	}

	/// <summary>Takes the start values from the object as it is when the delay ends.</summary>
	void Begin()
	{
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.kind == kind && other.started && !other.done)
			{
				other.done = true;
				Destroy(other);
			}
		}

		if (kind == Kind.Move)
		{
			fromPos = transform.position;
			toPos = (Vector3)args["position"];
			if (args["speed"] != null)
			{
				float speed = Float("speed", 1f);
				time = speed > 0f ? (toPos - fromPos).magnitude / speed : 0f;
			}
		}
		else if (kind == Kind.Value)
		{
			fromValue = Float("from", 0f);
			toValue = Float("to", 0f);
		}
		else
		{
			source = GetComponent<AudioSource>();
			if (source != null)
			{
				fromVolume = source.volume;
				toVolume = Float("volume", fromVolume);
			}
		}
	}

	void Update()
	{
		if (done)
			return;
		clock += Time.deltaTime;
		if (clock < delay)
			return;
		if (!started)
		{
			started = true;
			Begin();
		}

		float f = time > 0f ? Mathf.Clamp((clock - delay) / time, 0f, 1f) : 1f;
		if (kind == Kind.Move)
		{
			transform.position = new Vector3(fromPos.x + (toPos.x - fromPos.x) * f, fromPos.y + (toPos.y - fromPos.y) * f, fromPos.z + (toPos.z - fromPos.z) * f);
			Send("onupdate", null);
		}
		else if (kind == Kind.Value)
		{
			Send("onupdate", fromValue + (toValue - fromValue) * f);
		}
		else
		{
			if (source != null)
				source.volume = fromVolume + (toVolume - fromVolume) * f;
			Send("onupdate", null);
		}

		if (f >= 1f)
		{
			done = true;
			Send("oncomplete", null);
			Destroy(this);
		}
	}

	void Send(string key, object value)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method))
			return;
		if (value == null)
			gameObject.SendMessage(method);
		else
			gameObject.SendMessage(method, value);
	}
}

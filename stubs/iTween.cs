// Stand-in for iTween, a third-party tweening script: tweens of position, scale, material colour,
// audio volume and plain values that ease over scaled time and call back through SendMessage.
// Written from the scripts' calls and the package's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeOutQuart,
		easeOutCirc
	}

	enum Kind { Move, Scale, Color, Audio, Value }

	static List<iTween> tweens = new List<iTween>();

	Kind kind;
	GameObject target;
	Hashtable args;
	string name;
	float time, delay, elapsed;
	EaseType? ease;
	bool started, from;
	// Start and end values: x, y, z, w hold a position, a scale, a colour (r, g, b, a), a volume and
	// pitch, or a value.
	float[] a, b;

	/// <summary>Keys match whatever their case.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[((string)args[i]).ToLower()] = args[i + 1];
		return table;
	}

	public static void Init(GameObject target) { }

	public static void MoveTo(GameObject target, Hashtable args) { Launch(Kind.Move, target, args, Values((Vector3)args["position"]), false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(Kind.Scale, target, args, Values((Vector3)args["scale"]), false); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(Kind.Color, target, args, Values((Color)args["color"]), false); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(Kind.Color, target, args, Values((Color)args["color"]), true); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(Kind.Audio, target, args, new float[] { Number(args["volume"]), target.audio != null ? target.audio.pitch : 1 }, false); }

	public static void AudioFrom(GameObject target, float volume, float pitch, float time)
	{
		Launch(Kind.Audio, target, Hash("time", time), new float[] { volume, pitch }, true);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(Kind.Value, target, args, new float[] { Number(args["to"]) }, false);
		t.a = new float[] { Number(args["from"]) };
	}

	public static void Stop() { tweens.Clear(); }
	public static void Stop(GameObject target) { tweens.RemoveAll(t => t.target == target); }
	public static void StopByName(GameObject target, string name) { tweens.RemoveAll(t => t.target == target && t.name == name); }

	static iTween Launch(Kind kind, GameObject target, Hashtable args, float[] end, bool from)
	{
		iTween t = new iTween();
		t.kind = kind;
		t.target = target;
		t.args = args;
		t.name = args["name"] as string;
		t.time = args.ContainsKey("time") ? Number(args["time"]) : 1;
		t.delay = args.ContainsKey("delay") ? Number(args["delay"]) : 0;
		t.ease = args.ContainsKey("easetype") ? (EaseType?)args["easetype"] : null;
		t.from = from;
		t.b = end;
		// A From tween jumps to the given value at once and runs back to the current one.
		if (from)
		{
			t.a = end;
			t.b = t.Read();
			t.Apply(t.a);
		}
		tweens.Add(t);
		return t;
	}

	/// <summary>Called by the frame loop after the scripts' Update, with the frame's scaled time.</summary>
	internal static void Advance(float dt)
	{
		foreach (iTween t in tweens.ToArray())
		{
			if (!tweens.Contains(t))
				continue;
			if (t.target == null)
			{
				tweens.Remove(t);
				continue;
			}
			float step = dt;
			if (!t.started)
			{
				t.delay -= dt;
				if (t.delay > 0)
					continue;
				step = -t.delay;
				t.Begin();
				if (!tweens.Contains(t))
					continue;
			}
			t.elapsed += step;
			float p = t.time <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.time);
			float e = Ease(t.ease, p);
			float[] v = new float[t.b.Length];
			for (int i = 0; i < v.Length; i++)
				v[i] = t.a[i] + (t.b[i] - t.a[i]) * e;
			t.Apply(v);
			if (t.kind == Kind.Value)
				t.Callback("onupdate", v[0]);
			if (p >= 1)
			{
				tweens.Remove(t);
				t.Callback("oncomplete", null);
			}
		}
	}

	// The start value is read when the delay ends; a new tween of a kind takes over from a running one.
	void Begin()
	{
		started = true;
		if (!from && kind != Kind.Value)
			a = Read();
		if (kind != Kind.Value)
			tweens.RemoveAll(t => t != this && t.started && t.target == target && t.kind == kind);
		Callback("onstart", null);
	}

	void Callback(string key, object value)
	{
		string method = args[key] as string;
		if (method == null)
			return;
		GameObject receiver = args[key + "target"] as GameObject ?? target;
		if (receiver != null)
			receiver.SendMessage(method, value);
	}

	float[] Read()
	{
		switch (kind)
		{
			case Kind.Move: return Values(target.transform.position);
			case Kind.Scale: return Values(target.transform.localScale);
			case Kind.Color: return Values(target.renderer != null ? target.renderer.material.color : Color.white);
			case Kind.Audio: return target.audio != null ? new float[] { target.audio.volume, target.audio.pitch } : (float[])b.Clone();
			default: return (float[])b.Clone();
		}
	}

	void Apply(float[] v)
	{
		switch (kind)
		{
			case Kind.Move:
				target.transform.position = new Vector3(v[0], v[1], v[2]);
				break;
			case Kind.Scale:
				target.transform.localScale = new Vector3(v[0], v[1], v[2]);
				break;
			case Kind.Color:
				if (target.renderer != null)
					target.renderer.material.color = new Color(v[0], v[1], v[2], v[3]);
				break;
			case Kind.Audio:
				if (target.audio != null)
				{
					target.audio.volume = v[0];
					target.audio.pitch = v[1];
				}
				break;
		}
	}

	static float[] Values(Vector3 v) { return new float[] { v.x, v.y, v.z }; }
	static float[] Values(Color c) { return new float[] { c.r, c.g, c.b, c.a }; }
	static float Number(object o) { return Convert.ToSingle(o); }

	// Without an ease type the tween eases out exponentially, as the package does by default.
	static float Ease(EaseType? type, float p)
	{
		switch (type)
		{
			case EaseType.linear: return p;
			case EaseType.easeInQuad: return p * p;
			case EaseType.easeOutQuad: return 1 - (1 - p) * (1 - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2 * p * p : 1 - (float)Math.Pow(2 - 2 * p, 2) / 2;
			case EaseType.easeInCubic: return p * p * p;
			case EaseType.easeOutCubic: return 1 - (float)Math.Pow(1 - p, 3);
			case EaseType.easeInOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - (float)Math.Pow(2 - 2 * p, 3) / 2;
			case EaseType.easeOutQuart: return 1 - (float)Math.Pow(1 - p, 4);
			case EaseType.easeOutCirc: return (float)Math.Sqrt(1 - (p - 1) * (p - 1));
			default: return p >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * p);
		}
	}
}

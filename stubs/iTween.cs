// A small working replacement for the iTween tween library (own code, not iTween): MoveTo and
// ValueTo as the scripts call them. Each tween is a component on its target that advances with the
// frame loop, starts after its delay, eases out exponentially (iTween's default, and the only ease
// the scripts ask for) and ends exactly on its target.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Hashtable args;
	bool move, begun;
	float elapsed, delay, time, fromValue, toValue;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	// A new move replaces the one running on the same object.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach (var running in target.GetComponents<iTween>().Where(t => t.move))
		{
			running.enabled = false;
			Destroy(running);
		}
		Launch(target, args, true);
	}

	public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, false);

	static void Launch(GameObject target, Hashtable args, bool move)
	{
		var tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.move = move;
		tween.delay = tween.Get("delay", 0);
		tween.time = tween.Get("time", 1);
		if (tween.delay <= 0 && tween.time <= 0)
			tween.Advance(0);
	}

	bool Local => args["isLocal"] is true;

	Vector3 Position
	{
		get => Local ? transform.localPosition : transform.position;
		set { if (Local) transform.localPosition = value; else transform.position = value; }
	}

	float Get(string key, float fallback) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;

	void Update() => Advance(Time.deltaTime);

	void Advance(float step)
	{
		elapsed += step;
		if (elapsed < delay) return;
		if (!begun)
		{
			begun = true;
			from = Position;
			to = args.ContainsKey("position") ? (Vector3)args["position"] : new Vector3(Get("x", from.x), Get("y", from.y), Get("z", from.z));
			fromValue = Get("from", 0);
			toValue = Get("to", 0);
		}
		float progress = time > 0 ? Math.Min(1, (elapsed - delay) / time) : 1;
		float eased = 1 - (float)Math.Pow(2, -10 * progress);
		if (move)
			Position = progress >= 1 ? to : from + (to - from) * eased;
		else
			Engine.Send(gameObject, (string)args["onupdate"], progress >= 1 ? toValue : fromValue + (toValue - fromValue) * eased);
		if (progress >= 1)
		{
			enabled = false;
			Destroy(this);
		}
	}
}

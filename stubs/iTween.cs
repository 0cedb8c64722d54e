// Stand-in for the iTween plug-in: ScaleTo, MoveTo, MoveBy and FadeTo tweens run on the frames of
// their object, with onstart, onupdate and oncomplete sent by name. FadeTo changes no pixels
// (the scripts fade with CrossFadeAlpha): it is timing and callbacks. Easing is linear.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	private static readonly List<iTween> _tweens = new List<iTween>();
	private readonly GameObject _target;
	private readonly string _kind;
	private readonly Hashtable _args;
	private readonly float _time;
	private readonly float _delay;
	private float _elapsed;
	private bool _started;
	private Vector3 _from;
	private Vector3 _to;

	private iTween(GameObject target, string kind, Hashtable args)
	{
		_target = target;
		_kind = kind;
		_args = args;
		_time = Number("time");
		_delay = Number("delay");
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void ScaleTo(GameObject target, Hashtable args) { Add(new iTween(target, "scale", args)); }
	public static void MoveTo(GameObject target, Hashtable args) { Add(new iTween(target, "move", args)); }
	public static void MoveBy(GameObject target, Hashtable args) { Add(new iTween(target, "moveby", args)); }
	public static void FadeTo(GameObject target, Hashtable args) { Add(new iTween(target, "fade", args)); }

	/// <summary>Stops the named tweens without callbacks.</summary>
	public static void StopByName(string name)
	{
		_tweens.RemoveAll(t => name.Equals(t._args["name"]));
	}

	/// <summary>A new tween of the same kind on the same object replaces the one running there.</summary>
	private static void Add(iTween tween)
	{
		_tweens.RemoveAll(t => t._target == tween._target && Kind(t) == Kind(tween));
		_tweens.Add(tween);
	}

	private static string Kind(iTween tween)
	{
		return tween._kind == "moveby" ? "move" : tween._kind;
	}

	private float Number(string key)
	{
		return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : 0f;
	}

	internal static void Tick(float deltaTime)
	{
		foreach (iTween tween in _tweens.ToArray())
		{
			if (_tweens.Contains(tween) && tween._target.activeInHierarchy) tween.Step(deltaTime);
		}
	}

	private void Step(float deltaTime)
	{
		_elapsed += deltaTime;
		if (!_started)
		{
			if (_elapsed < _delay) return;
			_started = true;
			Begin();
			Send("onstart");
		}
		float t = _time > 0 ? Math.Min(1f, (_elapsed - _delay) / _time) : 1f;
		if (_kind != "fade")
		{
			Vector3 value = new Vector3(_from.x + (_to.x - _from.x) * t, _from.y + (_to.y - _from.y) * t, _from.z + (_to.z - _from.z) * t);
			if (_kind == "scale") _target.transform.localScale = value;
			else if (_kind == "move" && !Local()) _target.transform.position = value;
			else _target.transform.localPosition = value;
		}
		Send("onupdate");
		if (t < 1) return;
		_tweens.Remove(this);
		Send("oncomplete");
	}

	private bool Local()
	{
		return _args.ContainsKey("islocal") && (bool)_args["islocal"];
	}

	/// <summary>Reads where the value starts when the delay is over; MoveBy moves the local position by x and y.</summary>
	private void Begin()
	{
		Transform transform = _target.transform;
		_from = _kind == "scale" ? transform.localScale : _kind == "move" && !Local() ? transform.position : transform.localPosition;
		_to = _from;
		if (_kind == "moveby")
		{
			_to.x += Number("x");
			_to.y += Number("y");
			return;
		}
		if (_args.ContainsKey("x")) _to.x = Number("x");
		if (_args.ContainsKey("y")) _to.y = Number("y");
	}

	/// <summary>Sends the named callback with its params to its target, the tweened object by default; an empty name sends nothing.</summary>
	private void Send(string callback)
	{
		string method = _args[callback] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = _args[callback + "target"] as GameObject ?? _target;
		target.SendMessage(method, _args[callback + "params"]);
	}
}

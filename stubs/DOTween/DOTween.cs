// Stand-in for DG.Tweening (DOTween): tweens advance with the engine's frame loop (Engine.onFrame), land on their end values and fire their callbacks in order.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
	// Options of vector tweens: snapping rounds the tweened values to whole numbers.
	public struct VectorOptions { public bool snapping; }
}

namespace DG.Tweening
{
	using DG.Tweening.Plugins.Options;

	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public abstract class Tween
	{
		internal object target;
		internal float duration, elapsed;
		internal bool active = true, started;
		internal TweenCallback onComplete;

		internal abstract void Startup();
		internal abstract void Apply(float _e);

		// One frame of _dt seconds, eased out (DOTween's default ease); the end is set exactly. False once the tween is dead.
		internal bool Step(float _dt)
		{
			if (!active) return false;
			if (target is UnityEngine.Object o && o == null) { active = false; return false; }
			if (!started) { started = true; Startup(); }
			elapsed += _dt;
			float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
			Apply(t >= 1f ? 1f : 1f - (1f - t) * (1f - t));
			if (t < 1f) return true;
			active = false;
			onComplete?.Invoke();
			return false;
		}
	}

	public abstract class Tweener : Tween { }

	public class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		T start, end;
		internal VectorOptions options;

		internal TweenerCore(DOGetter<T> _getter, DOSetter<T> _setter, T _end, float _duration, Func<T, T, float, T> _lerp)
		{
			getter = _getter; setter = _setter; end = _end; duration = _duration; lerp = _lerp;
		}

		internal override void Startup() { start = getter(); }

		internal override void Apply(float _e) { setter(_e == 1f ? end : lerp(start, end, _e)); }
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		// The tweens advance once a frame, after Update; Engine.Reset drops them.
		static DOTween()
		{
			Engine.onFrame += Update;
			Engine.onReset += () => tweens.Clear();
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				bool alive;
				try { alive = t.Step(dt); }
				catch (Exception e) { Debug.LogException(e); t.active = false; alive = false; }
				if (!alive) tweens.Remove(t);
			}
		}

		internal static TweenerCore<T> To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
		{
			TweenerCore<T> tween = new TweenerCore<T>(getter, setter, endValue, duration, lerp);
			tween.target = target;
			tweens.Add(tween);
			return tween;
		}

		public static int KillAll()
		{
			int n = 0;
			foreach (Tween t in tweens) if (t.active) { t.active = false; n++; }
			tweens.Clear();
			return n;
		}
	}

	// The shortcuts that the game calls.
	public static class ShortcutExtensions
	{
		// Tweens the y of a position (the other axes stay as they are at each step); snapping rounds it.
		static TweenerCore<float> Y(Transform _t, Func<Vector3> _get, Action<Vector3> _set, float _end, float _duration, bool _snapping)
		{
			TweenerCore<float> tw = null;
			tw = DOTween.To(() => _get().y, v => { Vector3 p = _get(); p.y = tw.options.snapping ? (float)Math.Round(v) : v; _set(p); }, _end, _duration, (a, b, t) => a + (b - a) * t, _t);
			tw.options.snapping = _snapping;
			return tw;
		}

		public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Y(target, () => target.position, p => target.position = p, endValue, duration, snapping);
		}

		public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Y(target, () => target.localPosition, p => target.localPosition = p, endValue, duration, snapping);
		}

		public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, (a, b, t) => a + (b - a) * t, target);
		}

		public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), target);
		}
	}
}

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

	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InSine, OutSine, InOutSine, InBack, OutBack }
	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal object target, id;
		internal float duration, delay, elapsed;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool active = true, playing = true, started, autoKill = true;
		internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

		internal abstract void Startup();
		internal abstract void Apply(float _e);

		internal static float Evaluate(Ease _ease, float _t)
		{
			const float c1 = 1.70158f, c3 = c1 + 1f;
			switch (_ease)
			{
				case Ease.Linear: return _t;
				case Ease.InQuad: return _t * _t;
				case Ease.OutQuad: return 1f - (1f - _t) * (1f - _t);
				case Ease.InOutQuad: return _t < 0.5f ? 2f * _t * _t : 1f - 2f * (1f - _t) * (1f - _t);
				case Ease.InCubic: return _t * _t * _t;
				case Ease.OutCubic: return 1f - (1f - _t) * (1f - _t) * (1f - _t);
				case Ease.InOutCubic: return _t < 0.5f ? 4f * _t * _t * _t : 1f - 4f * (1f - _t) * (1f - _t) * (1f - _t);
				case Ease.InSine: return 1f - (float)Math.Cos(_t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(_t * Math.PI / 2);
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * _t) - 1f) / 2f;
				case Ease.InBack: return c3 * _t * _t * _t - c1 * _t * _t;
				default: return 1f + c3 * (_t - 1f) * (_t - 1f) * (_t - 1f) + c1 * (_t - 1f) * (_t - 1f); // OutBack
			}
		}

		// Sets the values for the progress _t (0..1) of the current loop; the ends are set exactly.
		void Goto(float _t)
		{
			bool back = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
			if (back) _t = 1f - _t;
			Apply(_t >= 1f ? 1f : _t <= 0f ? 0f : Evaluate(ease, _t));
		}

		void Begin()
		{
			if (started) return;
			started = true;
			Startup();
			onStart?.Invoke();
		}

		// One frame of _dt seconds; false once the tween is dead.
		internal bool Step(float _dt)
		{
			if (!active) return false;
			if (target is UnityEngine.Object o && o == null) { Kill(); return false; }
			if (!playing) return true;
			if (elapsed < delay) { elapsed += _dt; if (elapsed < delay) return true; _dt = elapsed - delay; elapsed = delay; }
			Begin();
			elapsed += _dt;
			float t = duration <= 0f ? 1f : (elapsed - delay) / duration;
			Goto(Math.Min(t, 1f));
			onUpdate?.Invoke();
			if (t < 1f) return true;
			completedLoops++;
			onStepComplete?.Invoke();
			if (loops >= 0 && completedLoops >= loops) { Finish(); return active; }
			elapsed = delay + (elapsed - delay - duration);
			return true;
		}

		void Finish()
		{
			playing = false;
			onComplete?.Invoke();
			if (autoKill) Kill();
		}

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete) Complete();
			if (!active) return;
			active = false;
			playing = false;
			onKill?.Invoke();
		}

		public void Complete()
		{
			if (!active || loops < 0 || (started && !playing && completedLoops >= loops)) return;
			Begin();
			completedLoops = loops - 1;
			elapsed = delay + duration;
			Goto(1f);
			onUpdate?.Invoke();
			completedLoops = loops;
			onStepComplete?.Invoke();
			Finish();
		}

		public void Pause() { playing = false; }
		public void Play() { if (active) playing = true; }
		public void Restart()
		{
			if (!active) return;
			if (started) Apply(0f);
			elapsed = 0f; completedLoops = 0; playing = true;
		}
		public bool IsActive() { return active; }
		public bool IsPlaying() { return active && playing; }
	}

	public abstract class Tweener : Tween { }

	public class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T start, end;
		bool relative, from;
		internal VectorOptions options;

		internal TweenerCore(DOGetter<T> _getter, DOSetter<T> _setter, T _end, float _duration, Func<T, T, float, T> _lerp, Func<T, T, T> _add)
		{
			getter = _getter; setter = _setter; end = _end; duration = _duration; lerp = _lerp; add = _add;
		}

		internal override void Startup()
		{
			start = getter();
			if (relative) end = add(start, end);
			if (from) { T t = start; start = end; end = t; setter(start); }
		}

		internal override void Apply(float _e) { setter(_e == 1f ? end : _e == 0f ? start : lerp(start, end, _e)); }

		public TweenerCore<T> SetRelative(bool _relative = true) { relative = _relative; return this; }
		public TweenerCore<T> From() { from = true; return this; }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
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

		internal static T Add<T>(T _tween, object _target) where T : Tween
		{
			_tween.target = _target;
			tweens.Add(_tween);
			return _tween;
		}

		public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b), null);
		}

		internal static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target)
		{
			return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b), target);
		}

		internal static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target)
		{
			return Add(new TweenerCore<Color>(getter, setter, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
				(a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)), target);
		}

		// Kills the tweens of a target or id; with complete they first jump to their end. Returns how many were killed.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.Kill(complete); n++; }
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray()) if (t.active) { t.Kill(complete); n++; }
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
			tw = DOTween.To(() => _get().y, v => { Vector3 p = _get(); p.y = tw.options.snapping ? (float)Math.Round(v) : v; _set(p); }, _end, _duration);
			tw.target = _t;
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
			return DOTween.To(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, target);
		}

		public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration, target);
		}
	}
}

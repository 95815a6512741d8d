// Stand-in for DOTween (namespace DG.Tweening): tweens that run on the player loop's simulated
// time (scaled Time.deltaTime), interpolate with their ease, land on the end value and call their
// OnComplete callback. A tween whose target object is destroyed is killed quietly (safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, OutQuad
    }

    /// <summary>A running tween. Created by DOTween.To and the shortcut extensions; it starts by itself.</summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        public TweenCallback onComplete;

        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal bool speedBased;
        internal float elapsed;
        internal bool started;
        internal bool killed;
        internal bool completed;

        /// <summary>Stops the tween; with <paramref name="complete"/> it first jumps to the end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed)
                return;
            if (complete && !completed)
            {
                Complete();
                return;
            }
            killed = true;
        }

        /// <summary>Jumps to the end value, calls OnComplete, then kills the tween.</summary>
        public void Complete()
        {
            if (killed || completed)
                return;
            if (!started)
                Startup();
            elapsed = duration;
            Apply(1f);
            completed = true;
            onComplete?.Invoke();
            Kill();
        }

        internal abstract void Startup();
        internal abstract void Apply(float t);

        /// <summary>One player-loop step of <paramref name="dt"/> seconds.</summary>
        internal void Step(float dt)
        {
            if (killed || completed)
                return;
            if (target is UnityEngine.Object o && o == null)
            {
                Kill();
                return;
            }
            if (!started)
                Startup();
            elapsed += dt;
            if (duration <= 0f || elapsed >= duration)
            {
                Complete();
                return;
            }
            Apply(EaseCurve.Evaluate(ease, elapsed / duration));
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyFrom();
    }

    /// <summary>A tween from the getter's value at start to an end value, written through the setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal T startValue;
        internal T endValue;
        internal bool fromApplied;
        internal Func<T, T, float, T> interpolate;
        internal Func<T, T, float> distance;
        internal Func<T, T> endFromStart;

        internal override void Startup()
        {
            started = true;
            if (!fromApplied)
                startValue = getter();
            if (endFromStart != null)
                endValue = endFromStart(startValue);
            if (speedBased)
                duration = duration > 0f ? distance(startValue, endValue) / duration : 0f;
        }

        internal override void Apply(float t)
        {
            setter(t >= 1f ? endValue : interpolate(startValue, endValue, t));
        }

        internal override void ApplyFrom()
        {
            T current = getter();
            startValue = endValue;
            endValue = current;
            fromApplied = true;
            setter(startValue);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                // The runner went with the world (Engine.Reset): tweens of that world go too.
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                try
                {
                    t.Step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.killed = true;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Create(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a));

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Create(getter, setter, endValue, duration, Vector3.LerpUnclamped, Vector3.Distance);

        internal static TweenerCore<T> Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> interpolate, Func<T, T, float> distance)
        {
            var t = new TweenerCore<T>
            {
                getter = getter,
                setter = setter,
                endValue = endValue,
                duration = duration,
                interpolate = interpolate,
                distance = distance
            };
            Add(t);
            return t;
        }

        /// <summary>Kills every tween whose id or target is <paramref name="targetOrId"/>; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || !(Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
                    continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    /// <summary>The hidden object that steps the tweens every frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        /// <summary>The duration given at creation becomes a speed (units per second).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Goes from the given end value to the current one: the target jumps to the end value now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.started)
                t.ApplyFrom();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);

        /// <summary>
        /// Punches the scale by <paramref name="punch"/> and springs back: <paramref name="vibrato"/>
        /// oscillations that shrink to nothing (faster with a lower <paramref name="elasticity"/>), ending on the start scale.
        /// </summary>
        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            float e = Mathf.Clamp01(elasticity);
            var t = DOTween.Create(() => target.localScale, x => target.localScale = x, Vector3.zero, duration,
                (start, end, p) => start + punch * (Mathf.Sin(p * Mathf.PI * Mathf.Max(1, vibrato)) * Mathf.Pow(1f - p, 2f - e)),
                (a, b) => punch.magnitude);
            t.endFromStart = start => start;
            t.SetTarget(target).SetEase(Ease.Linear);
            return t;
        }
    }

    static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                default: return t;
            }
        }
    }
}

// Stand-in for DOTween (namespace DG.Tweening): tweens that run on the player loop's simulated
// time (scaled Time.deltaTime), interpolate with their ease, land on the end value and call their
// OnComplete/OnKill callbacks. A tween whose target object is destroyed is killed quietly (safe mode).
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
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>A running tween. Created by DOTween.To and the shortcut extensions; it starts by itself.</summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onUpdate;

        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal float delay;
        internal bool speedBased;
        internal float elapsed;
        internal bool started;
        internal bool paused;
        internal bool killed;
        internal bool completed;

        public bool IsActive() => !killed;
        public bool IsPlaying() => !killed && !paused && !completed;
        public bool IsComplete() => completed;

        public void Pause() => paused = true;
        public void Play() => paused = false;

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
            onKill?.Invoke();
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
            if (killed || paused || completed)
                return;
            if (target is UnityEngine.Object o && o == null)
            {
                Kill();
                return;
            }
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                    return;
                dt = -delay;
                delay = 0f;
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
            onUpdate?.Invoke();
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

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed)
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
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        /// <summary>The duration given at creation becomes a speed (units per second).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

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

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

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
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return Mathf.Pow(t, 4f);
                case Ease.OutQuart: return 1f - Mathf.Pow(1f - t, 4f);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return Mathf.Pow(t, 5f);
                case Ease.OutQuint: return 1f - Mathf.Pow(1f - t, 5f);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? Evaluate(Ease.InExpo, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutExpo, t * 2f - 1f) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? Evaluate(Ease.InCirc, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutCirc, t * 2f - 1f) / 2f;
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: return 1f - Evaluate(Ease.InBack, 1f - t);
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutBack, t * 2f - 1f) / 2f;
                case Ease.OutBounce: return Bounce(t);
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
                case Ease.InElastic: return 1f - Evaluate(Ease.OutElastic, 1f - t);
                case Ease.InOutElastic: return t < 0.5f ? Evaluate(Ease.InElastic, t * 2f) / 2f : 0.5f + Evaluate(Ease.OutElastic, t * 2f - 1f) / 2f;
                default: return t;
            }
        }

        static float InOut(float t, int power)
            => t < 0.5f ? Mathf.Pow(2f * t, power) / 2f : 1f - Mathf.Pow(2f - 2f * t, power) / 2f;

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}

// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, Sequence, DOTween, DOVirtual, advanced on Engine.Updated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Imitates DOTween's tween core. Each tween adds itself to a shared list when it is created. A
    /// shared update then advances every active top-level tween by scaled or unscaled frame time
    /// and renders it through its ease. When the tween reaches its end, it fires its completion
    /// callback and is killed. A sequence drives its nested tweens and its callbacks at their set
    /// positions on the sequence's own timeline.
    /// </summary>
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only a subset of DOTween's Ease values is defined here. DOTween itself also offers the other
    /// standard curves, such as InCubic, OutSine and InOutElastic, so code that selects one of
    /// those will not compile against this stub.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InQuint, OutExpo, OutElastic, InBack, OutBack }
    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and LocalAxisAdd, but only Fast is
    /// defined in this stub.
    /// </summary>
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target, id;
        internal float delay, elapsed;
        internal bool unscaled, active = true, started, completed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal Sequence parent;

        protected Tween() { DOTween.Add(this); }

        internal abstract float Duration { get; }
        // Renders the tween at a normalized time in [0, 1].
        internal abstract void Render(float t);

        // A tween whose Unity target was destroyed stops quietly, as in DOTween's safe mode.
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // Frame step of a tween that is not inside a sequence.
        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return;
            if (TargetGone) { Kill(); return; }
            float d = Duration;
            float t = d <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / d);
            Render(t);
            if (t >= 1f && active) Finish(false);
        }

        // Goes to the end, fires OnComplete, and is killed.
        internal void Finish(bool render = true)
        {
            if (!active || completed) return;
            if (render && !TargetGone) Render(1f);
            completed = true;
            onComplete?.Invoke();
            Kill();
        }

        internal virtual void Kill() { active = false; }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
        }

        internal override float Duration => duration;

        internal override void Render(float t)
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply(EaseMath.Evaluate(this, t));
        }
    }

    public class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        float duration;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration => duration;

        internal float End => duration;

        // Adds a tween or a callback at a position; neither (an interval) only lengthens the sequence.
        internal void Add(float at, Tween t, TweenCallback cb, float length = 0f)
        {
            if (t != null)
            {
                at += t.delay;
                t.delay = 0f;
                t.parent = this;
                length = t.Duration;
            }
            if (t != null || cb != null) items.Add(new Item { at = at, tween = t, callback = cb });
            duration = Math.Max(duration, at + length);
        }

        internal override void Render(float t)
        {
            started = true;
            float time = EaseMath.Evaluate(this, t) * duration;
            bool end = t >= 1f;
            foreach (var item in items.ToArray())
            {
                if (!active) return;
                if (item.done || (time < item.at && !end)) continue;
                if (item.callback != null) { item.done = true; item.callback(); continue; }
                var tw = item.tween;
                if (tw.TargetGone) { item.done = true; tw.active = false; continue; }
                float d = tw.Duration;
                float local = end || d <= 0f ? 1f : Math.Min(1f, (time - item.at) / d);
                tw.Render(local);
                if (local >= 1f)
                {
                    item.done = true;
                    tw.completed = true;
                    tw.active = false;
                    tw.onComplete?.Invoke();
                }
            }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (var item in items) if (item.tween != null) item.tween.active = false;
        }
    }

    // Waits until the tween completes or is killed.
    class TweenWait : CustomYieldInstruction
    {
        readonly Tween tween;
        public TweenWait(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => tween.active && !tween.completed;
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Updated += Update;
            Engine.Resetting += () => KillAll();
        }

        internal static void Add(Tween t) => tweens.Add(t);

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                // As in DOTween's safe mode, an error in a tween or its callbacks is logged and ends that tween only.
                try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens whose target or id is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) =>
            KillWhere(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId), complete);

        /// <summary>Kills every tween (also done by Engine.Reset).</summary>
        public static int KillAll(bool complete = false) => KillWhere(t => true, complete);

        static int KillWhere(Predicate<Tween> match, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !match(t)) continue;
                n++;
                if (complete) t.Finish();
                t.Kill();
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.Add(delay, null, callback);
            s.unscaled = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            new Tweener(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
    }

    static class EaseMath
    {
        internal static float Evaluate(Tween tw, float t)
        {
            if (tw.curve != null)
            {
                var keys = tw.curve.keys;
                return tw.curve.Evaluate(t * (keys.Length > 0 ? keys[keys.Length - 1].time : 1f));
            }
            const float s = 1.70158f;
            switch (tw.ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * (2 * Math.PI) / 0.3f)) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                default: return t;
            }
        }
    }
}

// DOTween.Core holds nothing src uses; a using directive needs the namespace to exist.
namespace DG.Tweening.Core { internal static class CoreNamespace { } }

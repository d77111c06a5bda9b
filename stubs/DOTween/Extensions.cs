// Stand-in for DOTween's extension methods (DG.Tweening): settings, control and the shortcuts on Unity components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        /// <summary>True: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.End, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.End, null, callback); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Add(s.End, null, null, interval); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween; with complete it first jumps to the end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Finish();
            t.Kill();
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, Func<T, float, T> at)
        {
            T start = default;
            return new Tweener(target, duration, () => start = get(), e => set(at(start, e)));
        }

        static Tweener To(Transform tr, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            To(tr, duration, get, set, (s, e) => Vector3.LerpUnclamped(s, end, e));

        /// <summary>
        /// snapping is ignored here and in this stub's other shortcuts; in DOTween, true rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            To(target, duration, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v),
                (s, e) => new Vector3(s.x + Mathf.DeltaAngle(s.x, endValue.x) * e, s.y + Mathf.DeltaAngle(s.y, endValue.y) * e,
                                      s.z + Mathf.DeltaAngle(s.z, endValue.z) * e));

        /// <summary>Moves by an offset, adding each step's change, so other moves on the same transform blend in.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = Vector3.zero;
            return new Tweener(target, duration, () => applied = Vector3.zero, e =>
            {
                Vector3 now = byValue * e;
                target.position += now - applied;
                applied = now;
            });
        }

        // Punches swing around the start value with a decaying oscillation and end on it.
        static Vector3 Punch(Vector3 punch, int vibrato, float elasticity, float e)
        {
            float w = Mathf.Sin(Mathf.PI * Math.Max(1, vibrato) * e);
            if (w < 0f) w *= Mathf.Clamp01(elasticity);
            return punch * (w * (1f - e));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            To(target, duration, () => target.localPosition, v => target.localPosition = v, (s, e) => s + Punch(punch, vibrato, elasticity, e));

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            To(target, duration, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), (s, e) => s + Punch(punch, vibrato, elasticity, e));

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, (s, e) => s + Punch(punch, vibrato, elasticity, e));

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, (s, e) => Vector2.LerpUnclamped(s, endValue, e));

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, duration, () => target.color, v => target.color = v, (s, e) => Color.LerpUnclamped(s, endValue, e));

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, (s, e) => s + (endValue - s) * e);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, duration, () => target.alpha, a => target.alpha = a, (s, e) => s + (endValue - s) * e);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            To(target, duration, () => target.orthographicSize, v => target.orthographicSize = v, (s, e) => s + (endValue - s) * e);

        /// <summary>Kills the tweens whose target or id is this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

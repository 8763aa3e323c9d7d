// Stand-in for DOTween (DG.Tweening): a small working tween engine driven by the engine stand-in's frame clock; only the members the game calls.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Settings chained on a tween, and building a Sequence.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.easeType = ease; t.easeCurve = null; }
            return t;
        }

        /// <summary>The curve is evaluated over 0..1 of the tween's duration.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null) t.easeCurve = animCurve;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            return t.SetRelative(true);
        }

        /// <summary>The end value becomes start + the given value (read when the tween starts).</summary>
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null) t.isRelative = isRelative;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.id = id;
            return t;
        }

        /// <summary>Adds <paramref name="t"/> at the end; the Sequence owns it from now on.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.DoAppend(t);
            return s;
        }

        /// <summary>Adds <paramref name="t"/> at the start time of the previously appended/joined tween.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.DoJoin(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.DoAppendCallback(callback);
            return s;
        }
    }

    /// <summary>Control of a running tween.</summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.isPlaying = false;
            return t;
        }

        /// <summary>Goes back to the start values and plays again (not after it was killed or completed).</summary>
        public static void Restart(this Tween t)
        {
            if (t == null || !t.active) return;
            t.Rewind();
            t.isPlaying = true;
        }

        /// <summary>Stops the tween; with <paramref name="complete"/> it first jumps to the end,
        /// firing the callbacks not reached yet.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }
    }
}

// Stand-in for DOTween (DG.Tweening): a small working tween engine driven by the engine stand-in's frame clock; only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only these eleven eases exist in this stub, unlike DOTween's Ease, which also has Quart,
    /// Quint, Expo, Circ, Elastic, Back, Bounce and Flash kinds; Evaluate turns Unset, or any value
    /// it does not list, into OutQuad.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>The tween manager. Tweens advance only through <see cref="ManualUpdate"/>.</summary>
    public static class DOTween
    {
        // Root tweens (not owned by a Sequence), in creation order.
        static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(TweenerCore.Float(null, getter, setter, endValue, duration, false));
        }

        /// <summary>Kills every root tween or sequence whose id (or target) is <paramref name="targetOrId"/>.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                bool match = Equals(t.id, targetOrId) || (t.hasTarget && ReferenceEquals(t.target, targetOrId));
                if (!match) continue;
                t.DoKill(complete);
                count++;
            }
            return count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                t.DoKill(complete);
                count++;
            }
            tweens.RemoveAll(t => !t.active);
            return count;
        }

        /// <summary>Advances every playing root tween by <paramref name="deltaTime"/>. Tweens created
        /// during this call (e.g. in a callback) start on the next call.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // In DOTween, ManualUpdate moves only tweens set to UpdateType.Manual, and the library
            // advances the others by itself each frame. This stub instead advances every playing
            // root tween here and nowhere else. It also ignores unscaledDeltaTime, so a tween set
            // to run independent of the time scale still moves by deltaTime.
            if (deltaTime < 0) deltaTime = 0;
            Prune();
            Tween[] snapshot = tweens.ToArray();
            try
            {
                foreach (Tween t in snapshot)
                {
                    if (!t.active || t.sequenceParent != null || !t.isPlaying) continue;
                    float time = t.elapsed + deltaTime;
                    // A hair of slack so N frames of 1/N s finish a 1 s tween despite float sums.
                    bool done = time >= t.duration - 1e-4f;
                    if (done) time = t.duration;
                    t.GotoTime(time);
                    if (done) t.active = false; // auto-kill on completion
                }
            }
            finally
            {
                Prune();
            }
        }

        internal static T Register<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        static void Prune()
        {
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null) return curve.Evaluate(t);
            const float halfPi = MathF.PI / 2;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * halfPi);
                case Ease.OutSine: return MathF.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
                default: return -t * (t - 2); // OutQuad
            }
        }
    }

    public abstract class Tween
    {
        internal object id;
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal Ease easeType = Ease.Unset;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool isPlaying = true; // autoplay
        internal bool active = true;    // false once killed or completed
        internal Sequence sequenceParent;
        internal float duration;
        internal float elapsed;         // own time, 0..duration

        internal abstract Ease DefaultEase { get; }

        internal float EaseAt(float time)
        {
            if (duration <= 0 || time >= duration) return 1;
            if (time <= 0) return easeCurve != null ? easeCurve.Evaluate(0) : 0;
            return DOTween.Evaluate(easeType == Ease.Unset ? DefaultEase : easeType, easeCurve, time / duration);
        }

        /// <summary>Moves this tween to its own time <paramref name="time"/> (forward), applying values
        /// and firing callbacks in order.</summary>
        internal abstract void GotoTime(float time);

        /// <summary>Goes back to the start (start values applied, callbacks re-armed).</summary>
        internal abstract void Rewind();

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) GotoTime(duration);
            active = false;
        }
    }

    public abstract class Tweener : Tween
    {
        bool started;

        internal override Ease DefaultEase { get { return Ease.OutQuad; } }

        /// <summary>Reads the start value and works out the end value (Relative adds the start).</summary>
        internal abstract void Startup();
        internal abstract void Apply(float easedT);
        internal abstract void ApplyEnd();

        bool TargetGone { get { return hasTarget && target == null; } }

        internal override void GotoTime(float time)
        {
            if (!active) return;
            if (TargetGone) { active = false; return; } // killed silently
            if (!started) { started = true; Startup(); }
            elapsed = time;
            if (duration <= 0 || time >= duration) ApplyEnd();
            else Apply(EaseAt(time));
        }

        internal override void Rewind()
        {
            elapsed = 0;
            if (!active || !started) return;
            if (TargetGone) { active = false; return; }
            Apply(EaseAt(0));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done; // tween finished, or callback fired
        }

        readonly List<Item> items = new List<Item>();
        float lastTweenInsertTime;
        float position; // timeline position (after the sequence's own ease)

        internal Sequence() { }

        internal override Ease DefaultEase { get { return Ease.Linear; } }

        internal void AddTween(Tween t, float at)
        {
            if (t == null || t == this || !t.active || t.sequenceParent != null) return;
            t.sequenceParent = this; // owned now: no longer plays on its own
            items.Add(new Item { start = at, tween = t });
            lastTweenInsertTime = at;
            duration = Math.Max(duration, at + t.duration);
        }

        internal void DoAppend(Tween t) { AddTween(t, duration); }
        internal void DoJoin(Tween t) { AddTween(t, lastTweenInsertTime); }
        internal void DoAppendInterval(float interval) { duration += interval; }
        internal void DoAppendCallback(TweenCallback callback)
        {
            if (callback != null) items.Add(new Item { start = duration, callback = callback });
        }

        internal override void GotoTime(float time)
        {
            if (!active) return;
            elapsed = time;
            float to = duration <= 0 ? 0 : duration * EaseAt(time);
            float from = position;

            // Every start, end and callback time passed on the way, so items are processed in order.
            var stops = new List<float>();
            foreach (Item it in items)
            {
                AddStop(stops, it.start, from, to);
                if (it.tween != null) AddStop(stops, it.start + it.tween.duration, from, to);
            }
            stops.Sort();
            stops.Add(to);

            foreach (float stop in stops)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (!active) return; // killed from a callback
                    Item it = items[i];
                    if (it.done || it.start > stop) continue;
                    if (it.callback != null)
                    {
                        it.done = true;
                        it.callback();
                        continue;
                    }
                    Tween t = it.tween;
                    float local = stop - it.start;
                    // At the sequence's end every tween is at its end (start + duration may round below it).
                    if (local >= t.duration || stop >= duration) local = t.duration;
                    t.GotoTime(local);
                    if (!t.active || local >= t.duration) it.done = true;
                }
                position = stop;
            }
        }

        static void AddStop(List<float> stops, float t, float from, float to)
        {
            if (t > from && t < to && !stops.Contains(t)) stops.Add(t);
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item it = items[i];
                if (it.tween != null) it.tween.Rewind();
                it.done = false;
            }
            position = 0;
            elapsed = 0;
        }
    }

    /// <summary>A Tweener over a value read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, T> add;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T> snap;
        T startValue, finalValue;

        internal TweenerCore(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, T> add, Func<T, T, float, T> lerp, Func<T, T> snap)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0, duration);
            this.add = add;
            this.lerp = lerp;
            this.snap = snap;
        }

        internal override void Startup()
        {
            startValue = getter();
            finalValue = isRelative ? add(startValue, endValue) : endValue;
        }

        internal override void Apply(float easedT)
        {
            T v = lerp(startValue, finalValue, easedT);
            setter(snap != null ? snap(v) : v);
        }

        internal override void ApplyEnd()
        {
            setter(snap != null ? snap(finalValue) : finalValue);
        }
    }

    internal static class TweenerCore
    {
        static float Round(float v) { return (float)Math.Round(v); }

        internal static TweenerCore<float> Float(UnityEngine.Object target, DOGetter<float> getter, DOSetter<float> setter,
            float endValue, float duration, bool snapping)
        {
            return new TweenerCore<float>(target, getter, setter, endValue, duration,
                (a, b) => a + b, (a, b, t) => a + (b - a) * t, snapping ? Round : (Func<float, float>)null);
        }

        internal static TweenerCore<Vector2> Vector2(UnityEngine.Object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter,
            Vector2 endValue, float duration, bool snapping)
        {
            return new TweenerCore<Vector2>(target, getter, setter, endValue, duration,
                (a, b) => new Vector2(a.x + b.x, a.y + b.y),
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t),
                snapping ? v => new Vector2(Round(v.x), Round(v.y)) : (Func<Vector2, Vector2>)null);
        }

        internal static TweenerCore<Vector3> Vector3(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping)
        {
            return new TweenerCore<Vector3>(target, getter, setter, endValue, duration,
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z),
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t),
                snapping ? v => new Vector3(Round(v.x), Round(v.y), Round(v.z)) : (Func<Vector3, Vector3>)null);
        }
    }

    /// <summary>Local rotation by euler angles, set through Quaternion.Euler.</summary>
    internal sealed class LocalRotateTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 endValue;
        readonly RotateMode mode;
        float sx, sy, sz, dx, dy, dz;   // start euler and change per axis
        float ex, ey, ez;               // exact end euler

        internal LocalRotateTweener(Transform transform, Vector3 endValue, float duration, RotateMode mode)
        {
            this.transform = transform;
            target = transform;
            hasTarget = true;
            this.endValue = endValue;
            this.duration = Math.Max(0, duration);
            this.mode = mode;
        }

        internal override void Startup()
        {
            Vector3 s = transform.localEulerAngles;
            sx = s.x; sy = s.y; sz = s.z;
            if (isRelative)
            {
                dx = endValue.x; dy = endValue.y; dz = endValue.z;
                ex = Wrap(sx, dx); ey = Wrap(sy, dy); ez = Wrap(sz, dz);
            }
            else
            {
                // When not relative, only Fast takes the shortest way round. WorldAxisAdd and
                // LocalAxisAdd are handled like FastBeyond360, turning to endValue as absolute
                // euler angles. DOTween instead adds endValue as a rotation around the world or
                // local axes.
                bool fast = mode == RotateMode.Fast;
                dx = fast ? Shortest(sx, endValue.x) : endValue.x - sx;
                dy = fast ? Shortest(sy, endValue.y) : endValue.y - sy;
                dz = fast ? Shortest(sz, endValue.z) : endValue.z - sz;
                ex = endValue.x; ey = endValue.y; ez = endValue.z;
            }
        }

        // Change from a to b the shortest way round (-180..180].
        static float Shortest(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            else if (d <= -180f) d += 360f;
            return d;
        }

        // start + delta, brought into [0, 360) so whole turns end exactly where they began.
        static float Wrap(float start, float delta)
        {
            float v = start + delta % 360f;
            if (v >= 360f) v -= 360f;
            else if (v < 0f) v += 360f;
            return v;
        }

        internal override void Apply(float e)
        {
            transform.localRotation = Quaternion.Euler(sx + dx * e, sy + dy * e, sz + dz * e);
        }

        internal override void ApplyEnd()
        {
            transform.localRotation = Quaternion.Euler(ex, ey, ez);
        }
    }

    /// <summary>The local position part of DOLocalJump: x/z linear to the end, y along the end line
    /// plus numJumps arcs of height jumpPower.</summary>
    internal sealed class LocalJumpTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 endValue;
        readonly float jumpPower;
        readonly int numJumps;
        readonly bool snapping;
        Vector3 start;

        internal LocalJumpTweener(Transform transform, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            this.transform = transform;
            target = transform;
            hasTarget = true;
            this.endValue = endValue;
            this.jumpPower = jumpPower;
            this.numJumps = numJumps < 1 ? 1 : numJumps;
            this.duration = Math.Max(0, duration);
            this.snapping = snapping;
            easeType = Ease.Linear; // the owning Sequence carries the ease
        }

        internal override void Startup() { start = transform.localPosition; }

        internal override void Apply(float e)
        {
            float f = e * numJumps;
            f -= MathF.Floor(f);
            float x = start.x + (endValue.x - start.x) * e;
            float y = start.y + (endValue.y - start.y) * e + 4f * jumpPower * f * (1f - f);
            float z = start.z + (endValue.z - start.z) * e;
            if (snapping) { x = MathF.Round(x); y = MathF.Round(y); z = MathF.Round(z); }
            transform.localPosition = new Vector3(x, y, z);
        }

        internal override void ApplyEnd()
        {
            transform.localPosition = snapping
                ? new Vector3(MathF.Round(endValue.x), MathF.Round(endValue.y), MathF.Round(endValue.z))
                : endValue;
        }
    }
}

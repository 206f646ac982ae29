// Plain stand-in of the DOTween tween library: tweens and sequences move values frame by frame,
// driven by the host through DOTween.ManualUpdate. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T x);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>
    /// Only these seven of DOTween's eases exist here.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutSine, InOutSine, OutBack, InBack, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal float delay, duration;
        internal double pos; // top-level play time, summed in double so frame steps land on exact times
        internal int loops = 1, done;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;
        internal bool active = true, playing = true, started, nested;
        internal Object target;

        public void Kill(bool complete = false)
        {
            if (complete && active && loops >= 0) Goto(delay + duration * loops);
            active = false;
        }

        public void Pause() { playing = false; }
        public void Play() { playing = true; }

        internal virtual void ReadStart() { }
        // Shows loop number `loop` at time t (0..duration) of that loop.
        internal abstract void Step(int loop, float t);
        internal virtual void Rewind() { done = 0; }

        // Moves to `to` seconds after the tween began (delay included), firing callbacks in order.
        internal void Goto(float to)
        {
            if ((object)target != null && target == null) active = false;
            if (!active || to < delay || (loops >= 0 && done >= loops)) return;
            if (!started)
            {
                started = true;
                ReadStart();
                onStart?.Invoke();
                if (!active) return;
            }
            float t = to - delay;
            while (true)
            {
                float lt = t - done * duration;
                bool cross = lt >= duration - 1e-5f;
                Step(done, cross ? duration : lt);
                if (!active) return;
                onUpdate?.Invoke();
                if (!active || !cross) return;
                done++;
                onStepComplete?.Invoke();
                if (!active) return;
                if (loops >= 0 && done >= loops)
                {
                    onComplete?.Invoke();
                    if (!nested) active = false;
                    return;
                }
            }
        }
    }

    public class Tweener : Tween
    {
        // Reads the start value and returns the setter of (eased t, raw t).
        internal Func<Action<float, float>> begin;
        Action<float, float> apply;

        internal override void ReadStart() { apply = begin(); }

        internal override void Step(int loop, float t)
        {
            t = duration > 0 ? t / duration : 1;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(Eval(ease, t), t);
        }

        internal override void Rewind()
        {
            done = 0;
            if (started) apply(Eval(ease, 0), 0);
        }

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutElastic:
                    return t <= 0 ? 0 : t >= 1 ? 1 : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * 2 * MathF.PI / 3) + 1;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float time, float end, Tween tw, TweenCallback cb)> items = new List<(float, float, Tween, TweenCallback)>();
        int curLoop;
        float last = -1;

        public Sequence Append(Tween t)
        {
            if (!active) return this;
            t.nested = true;
            float end = duration + t.delay + (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops);
            items.Add((duration, end, t, null));
            duration = end;
            return this;
        }

        public Sequence AppendCallback(TweenCallback cb) { return InsertCallback(duration, cb); }

        public Sequence AppendInterval(float interval)
        {
            if (active) duration += interval;
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback cb)
        {
            if (!active) return this;
            items.Add((atPosition, atPosition, null, cb));
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Rewind()
        {
            done = 0;
            curLoop = -1;
        }

        /// <summary>
        /// Neither the ease nor Yoyo loops act on a sequence's own timeline here: each loop replays
        /// forward at plain time, while DOTween eases a sequence's timeline and plays its Yoyo
        /// loops backwards.
        /// </summary>
        internal override void Step(int loop, float to)
        {
            if (loop != curLoop)
            {
                curLoop = loop;
                if (last > -1)
                    for (int i = items.Count - 1; i >= 0; i--) items[i].tw?.Rewind();
                last = -1;
            }
            // Stop at every item start and end crossed, so callbacks fire in time order.
            var stops = new List<float>();
            foreach (var it in items)
            {
                if (it.time > last && it.time < to) stops.Add(it.time);
                if (it.end > last && it.end < to) stops.Add(it.end);
            }
            stops.Sort();
            stops.Add(to);
            foreach (float p in stops)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.cb != null) { if (it.time > last && it.time <= p) it.cb(); }
                    else if (p >= it.time) it.tw.Goto(p - it.time);
                    if (!active) return;
                }
                last = p;
            }
        }
    }

    public static class TweenSettings
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        // Time scale is always 1 here, so independent update changes nothing.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t; }
        public static T OnStart<T>(this T t, TweenCallback cb) where T : Tween { t.onStart = cb; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback cb) where T : Tween { t.onUpdate = cb; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onStepComplete = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>(), pending = new List<Tween>();

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return New(null, duration, () => { int a = getter(); return (e, r) => setter((int)MathF.Round(a + (endValue - a) * e)); });
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return New(null, duration, () => { float a = getter(); return (e, r) => setter(a + (endValue - a) * e); });
        }

        public static int KillAll()
        {
            int n = 0;
            foreach (var list in new[] { running, pending })
                foreach (var t in list)
                    if (t.active && !t.nested) { t.active = false; n++; }
            running.Clear();
            pending.Clear();
            return n;
        }

        // Stand-in member for the host: one frame of every running tween.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // unscaledDeltaTime is ignored and every running tween is moved, while DOTween's
            // ManualUpdate moves only the tweens set to its manual update type.
            running.AddRange(pending);
            pending.Clear();
            foreach (var t in running.ToArray())
                if (t.active && t.playing && !t.nested) t.Goto((float)(t.pos += deltaTime));
            running.RemoveAll(t => !t.active || t.nested);
        }

        internal static Tweener New(Object target, float duration, Func<Action<float, float>> begin)
        {
            return Add(new Tweener { target = target, duration = duration, begin = begin });
        }

        internal static int Kill(Object target, bool complete)
        {
            int n = 0;
            var all = new List<Tween>(running);
            all.AddRange(pending);
            foreach (var t in all)
                if (t.active && !t.nested && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        static T Add<T>(T t) where T : Tween
        {
            pending.Add(t);
            return t;
        }
    }
}

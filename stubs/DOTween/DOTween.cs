// Stand-in for DOTween (DG.Tweening): the tween types, the static DOTween class, the chain and
// shortcut extensions the scripts call. Tweens run on the engine stand-in's frame clock
// (UnityStandIn.Engine.Tick) and are all killed when the engine resets.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        InOutQuart,
        InBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onPlay;
        public TweenCallback onUpdate;

        internal object id;
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease? ease;                 // null: DOTween's default ease (OutQuad)
        internal bool autoKill = true;
        internal bool active = true;         // false once killed
        internal bool isComplete;            // tweens play from creation until complete
        internal bool started;
        internal bool inSequence;
        internal float elapsed;              // total time, delay included
        internal int bornFrame;

        const float Epsilon = 0.0001f;

        // Capture the start value(s) when the tween starts (after its delay).
        internal abstract void Startup();

        // Show the tween at time p (0..duration) of loop number loop.
        internal abstract void Render(int loop, float p);

        internal bool TargetDestroyed()
        {
            return (object)target != null && target == null;
        }

        internal void Update(float dt)
        {
            elapsed += dt;
            Goto(elapsed);
        }

        // Move the tween to the total time time (delay included): start it, render it, complete it.
        internal void Goto(float time)
        {
            if (!active || isComplete)
            {
                return;
            }
            if (TargetDestroyed())
            {
                active = false;
                return;
            }
            if (!started)
            {
                if (time < delay)
                {
                    return;
                }
                started = true;
                if (!Safe(Startup))
                {
                    active = false;
                    return;
                }
                Fire(onPlay);
            }
            float t = time - delay;
            int loop;
            float p;
            bool complete = false;
            if (duration <= 0f)
            {
                loop = loops < 0 ? 0 : loops - 1;
                p = 0f;
                complete = true;
            }
            else
            {
                complete = loops >= 0 && t >= duration * loops - Epsilon;
                loop = complete ? loops - 1 : (int)(t / duration);
                p = complete ? duration : t - loop * duration;
            }
            if (!Safe(() => Render(loop, p)))
            {
                active = false;
                return;
            }
            Fire(onUpdate);
            if (complete)
            {
                Finish();
            }
        }

        // Jump to the end (Kill(true)); tweens with infinite loops do not complete.
        internal void Complete()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            float total = delay + Math.Max(duration, 0f) * loops;
            elapsed = total;
            Goto(total);
        }

        void Finish()
        {
            isComplete = true;
            Fire(onComplete);
            if (autoKill && !inSequence)
            {
                active = false;
            }
        }

        internal float TotalTime()
        {
            return loops < 0 ? float.PositiveInfinity : delay + duration * loops;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback != null)
            {
                Safe(() => callback());
            }
        }

        // DOTween's safe mode: an error inside a tween is logged and the game goes on.
        internal static bool Safe(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("DOTween: an error inside a tween was caught: " + e);
                return false;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action capture;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
        }

        internal override void Startup()
        {
            capture();
        }

        internal override void Render(int loop, float p)
        {
            float k = duration <= 0f ? 1f : p / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                k = 1f - k;
            }
            apply(EaseCurve.Evaluate(ease, k));
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float position;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastTweenPosition;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastTweenPosition, t);
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { position = duration, callback = callback });
            return this;
        }

        Sequence Insert(float position, Tween t)
        {
            if (t == null)
            {
                return this;
            }
            t.inSequence = true;
            items.Add(new Item { position = position, tween = t });
            lastTweenPosition = position;
            float end = position + t.TotalTime();
            if (!float.IsInfinity(end) && end > duration)
            {
                duration = end;
            }
            return this;
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// A Sequence here always runs its timeline linearly: its own ease, its loop number and
        /// Yoyo are ignored. On a later loop, nested tweens that have completed and callbacks that
        /// have fired do not run again, because Goto returns once isComplete is set and fired stays
        /// true. DOTween instead eases a sequence's timeline, plays Yoyo loops backwards and
        /// replays nested tweens and callbacks on each loop.
        /// </summary>
        internal override void Render(int loop, float p)
        {
            foreach (Item item in items)
            {
                if (p < item.position)
                {
                    continue;
                }
                if (item.tween != null)
                {
                    float local = p - item.position;
                    item.tween.Goto(Math.Min(local, item.tween.TotalTime()));
                }
                else if (!item.fired)
                {
                    item.fired = true;
                    Fire(item.callback);
                }
            }
        }

        internal void KillChildren()
        {
            foreach (Item item in items)
            {
                if (item.tween != null)
                {
                    item.tween.active = false;
                }
            }
        }
    }

    static class EaseCurve
    {
        public static float Evaluate(Ease? ease, float t)
        {
            if (ease == null)
            {
                return 1f - (1f - t) * (1f - t);      // OutQuad, DOTween's default
            }
            switch (ease.Value)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InOutQuart:
                    return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                default:
                    return t;
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    // Holds the live tweens and advances them on every engine frame.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.Tick += Update;
            Engine.Resetting += KillAll;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            t.bornFrame = Engine.Frame;
            tweens.Add(t);
            return t;
        }

        internal static IEnumerable<Tween> Live()
        {
            foreach (Tween t in tweens)
            {
                if (t.active && !t.inSequence)
                {
                    yield return t;
                }
            }
        }

        static void Update(float dt)
        {
            // A tween starts on the first frame after the one it was created in (or after the
            // last frame, when created between frames).
            Tween[] snapshot = tweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (t.active && !t.inSequence && !t.isComplete && t.bornFrame < Engine.Frame)
                {
                    t.Update(dt);
                }
            }
            tweens.RemoveAll(t => !t.active || t.inSequence);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (complete)
            {
                t.Complete();
            }
            t.active = false;
            (t as Sequence)?.KillChildren();
        }

        static void KillAll()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Add(new Tweener(null, duration,
                () => from = getter(),
                k => setter(from + (endValue - from) * k)));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween t in TweenManager.Live())
            {
                if (!t.isComplete && Matches(t, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        public static int Kill(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in new List<Tween>(TweenManager.Live()))
            {
                if (t.active && Matches(t, targetOrId))
                {
                    TweenManager.Kill(t, false);
                    count++;
                }
            }
            return count;
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return Equals(t.id, targetOrId) || ((object)t.target != null && ReferenceEquals(t.target, targetOrId));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween
        {
            if (t != null)
            {
                t.autoKill = autoKill;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onPlay = action;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            // Tweens play from creation and there is no pause, so there is nothing to resume.
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.active)
            {
                TweenManager.Kill(t, complete);
            }
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Add(new Tweener(target, duration,
                () => from = target.position.y,
                k =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(p.x, from + (endValue - from) * k, p.z);
                }));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return TweenManager.Add(new Tweener(target, duration,
                () => from = target.color.a,
                k =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, from + (endValue - from) * k);
                }));
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            Color from = endValue;
            return TweenManager.Add(new Tweener(target, duration,
                () => from = target.color,
                k => target.color = new Color(
                    from.r + (endValue.r - from.r) * k,
                    from.g + (endValue.g - from.g) * k,
                    from.b + (endValue.b - from.b) * k,
                    from.a + (endValue.a - from.a) * k)));
        }

        // A Vector3 tween from the value at start to endValue.
        static Tweener To(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return TweenManager.Add(new Tweener(target, duration,
                () => from = get(),
                k => set(new Vector3(from.x + (endValue.x - from.x) * k, from.y + (endValue.y - from.y) * k, from.z + (endValue.z - from.z) * k))));
        }
    }
}

// Stand-in for DOTween (DG.Tweening): tweens and sequences (a small working replacement written from this project's callers).
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack
    }

    /// <summary>
    /// Base of every tween. A tween moves forward from position 0 to its Duration; it fires OnStart
    /// when it first plays, OnComplete when it reaches the end, and OnKill when it dies.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal Sequence parent;
        internal float position;
        internal bool started;
        internal bool completed;
        internal bool killed;

        internal abstract float Duration { get; }

        public bool IsActive()
        {
            return !killed;
        }

        /// <summary>
        /// Kills the tween (OnKill only); with complete it first jumps to the end, firing the
        /// pending OnStart and OnComplete callbacks. A tween nested in a sequence is driven by that
        /// sequence only and cannot be killed alone.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (killed || parent != null)
                return;
            if (complete && !completed)
                Goto(Duration);
            // A callback fired while completing may have killed it already.
            if (killed)
                return;
            Die();
        }

        internal void Die()
        {
            MarkKilled();
            DOTween.Remove(this);
            Fire(onKill);
        }

        internal virtual void MarkKilled()
        {
            killed = true;
        }

        /// <summary>Moves the tween forward to the given position (clamped to [0, Duration]).</summary>
        internal void Goto(float newPosition)
        {
            if (killed)
                return;
            float duration = Duration;
            if (newPosition > duration)
                newPosition = duration;
            if (newPosition < position)
                newPosition = position;
            position = newPosition;

            if (!started)
            {
                started = true;
                OnStartPlaying();
                Fire(onStart);
                if (killed)
                    return;
            }

            Apply(position);
            if (killed)
                return;

            if (position >= duration && !completed)
            {
                completed = true;
                Fire(onComplete);
            }
        }

        /// <summary>
        /// Calls a tween callback; an exception it throws is logged and the tween goes on, as in
        /// DOTween's safe mode.
        /// </summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>Called once, just before the tween first plays.</summary>
        internal virtual void OnStartPlaying()
        {
        }

        internal abstract void Apply(float atPosition);
    }

    /// <summary>A tween of one value from its value at start to an end value.</summary>
    public class Tweener : Tween
    {
        private readonly float m_Duration;
        private readonly UnityEngine.Object m_Owner;
        private readonly System.Action m_CaptureStart;
        private readonly System.Action<float> m_Set;

        /// <param name="owner">The object whose value is tweened; nothing is set once it is destroyed.</param>
        /// <param name="captureStart">Reads the start value when the tween first plays.</param>
        /// <param name="set">Sets the value for an eased factor (0 at start, 1 at end).</param>
        internal Tweener(UnityEngine.Object owner, float duration, System.Action captureStart, System.Action<float> set)
        {
            m_Owner = owner;
            m_Duration = duration < 0f ? 0f : duration;
            m_CaptureStart = captureStart;
            m_Set = set;
            target = owner;
        }

        internal override float Duration => m_Duration;

        internal override void OnStartPlaying()
        {
            if (OwnerAlive())
                m_CaptureStart();
        }

        internal override void Apply(float atPosition)
        {
            if (!OwnerAlive())
                return;
            float t = m_Duration > 0f ? atPosition / m_Duration : 1f;
            if (t > 1f)
                t = 1f;
            m_Set(EaseFunctions.Evaluate(ease, t));
        }

        private bool OwnerAlive()
        {
            // Unity's == tells a destroyed object from a live one.
            return m_Owner != null;
        }
    }

    /// <summary>
    /// A timeline of tweens, intervals and callbacks. Items are played in order of their start
    /// time (in order of insertion at the same time).
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_Duration;
        private float m_LastInsertTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration => m_Duration;

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public Sequence Append(Tween t)
        {
            if (!Adopt(t))
                return this;
            float start = m_Duration;
            Insert(new Item { start = start, tween = t });
            m_LastInsertTime = start;
            m_Duration = start + t.Duration;
            return this;
        }

        /// <summary>Adds the tween at the start time of the previously appended (or joined) item.</summary>
        public Sequence Join(Tween t)
        {
            if (!Adopt(t))
                return this;
            float start = m_LastInsertTime;
            Insert(new Item { start = start, tween = t });
            if (start + t.Duration > m_Duration)
                m_Duration = start + t.Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (interval > 0f)
                m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null)
                Insert(new Item { start = m_Duration, callback = callback });
            return this;
        }

        private bool Adopt(Tween t)
        {
            if (t == null || t == this || t.killed || t.parent != null || started)
                return false;
            t.parent = this;
            DOTween.Remove(t);
            return true;
        }

        private void Insert(Item item)
        {
            int index = m_Items.Count;
            while (index > 0 && m_Items[index - 1].start > item.start)
                index--;
            m_Items.Insert(index, item);
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (Item item in m_Items)
            {
                if (item.tween != null)
                    item.tween.MarkKilled();
            }
        }

        internal override void Apply(float atPosition)
        {
            bool atEnd = atPosition >= m_Duration;
            // Items are not added to a playing sequence, so the list is stable here.
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (killed)
                    return;
                Item item = m_Items[i];
                if (item.done || atPosition < item.start)
                    continue;

                if (item.callback != null)
                {
                    item.done = true;
                    Fire(item.callback);
                    continue;
                }

                float local = atPosition - item.start;
                // At the sequence's end every item is at its own end (no rounding left over).
                if (atEnd || local >= item.tween.Duration - 1e-5f)
                    local = item.tween.Duration;
                item.tween.Goto(local);
                if (item.tween.completed)
                    item.done = true;
            }
        }
    }

    internal static class EaseFunctions
    {
        private const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                }
                default:
                    // OutQuad, DOTween's default ease.
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }
}

// Plain stand-in for DOTween's tween types (DG.Tweening) so the game's scripts run here.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutCubic, InQuart, OutQuart, InOutSine, InBack, OutBack, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum UpdateType { Normal }

    /// <summary>
    /// A change over time. A top-level tween is advanced by DOTween each frame; a tween placed in
    /// a Sequence is moved by that sequence only.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal object target;
        internal UnityEngine.GameObject link;
        internal Sequence sequence;
        internal Action onComplete;
        internal Action onUpdate;
        internal bool active = true;
        internal float elapsed;
        internal int createdFrame;
        private bool _started;
        private bool _completed;
        private int _cycle;

        /// <summary>Length over all loops; infinite loops never end.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        public bool IsActive() => active;

        /// <summary>Stops the tween; with <paramref name="complete"/> it first jumps to its end.</summary>
        public void Kill(bool complete = false)
        {
            if (complete && active && loops >= 0)
                Goto(FullDuration);
            active = false;
        }

        /// <summary>
        /// Moves the tween to <paramref name="time"/> seconds after its start (over all loops),
        /// applies it, and completes it at the end.
        /// </summary>
        internal void Goto(float time)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            if (time > FullDuration)
                time = FullDuration;

            // Finishes each loop that the time has passed before starting the next one.
            while (duration > 0f && (loops < 0 || _cycle + 1 < loops) && time >= (_cycle + 1) * duration)
            {
                ApplyCycle(duration);
                _cycle++;
                OnCycleStart(loopType == LoopType.Restart);
            }
            ApplyCycle(time - _cycle * duration);
            onUpdate?.Invoke();

            if (time >= FullDuration && !_completed && active)
            {
                _completed = true;
                if (sequence == null)
                    active = false;
                onComplete?.Invoke();
            }
        }

        /// <summary>Lets a restarting sequence play this nested tween again.</summary>
        internal void Rewind()
        {
            _cycle = 0;
            _completed = false;
        }

        private void ApplyCycle(float position)
        {
            bool backwards = loopType == LoopType.Yoyo && _cycle % 2 == 1;
            Apply(backwards ? duration - position : position);
        }

        internal virtual bool IsTargetGone()
        {
            return target is UnityEngine.Object unityObject && unityObject == null
                || link is not null && link == null;
        }

        internal abstract void Startup();

        /// <summary>Applies the value at <paramref name="position"/> within one loop.</summary>
        internal abstract void Apply(float position);

        internal virtual void OnCycleStart(bool restart)
        {
        }
    }

    /// <summary>
    /// Tweens one value: the start is read when the tween starts, the end is reached exactly.
    /// </summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _setup;
        private Action<float> _apply;

        /// <param name="setup">Called at the start; returns what applies an eased progress
        /// (exactly 1 at the end).</param>
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            ease = Ease.OutQuad;
            _setup = setup;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            _apply = _setup();
        }

        internal override void Apply(float position)
        {
            float progress = duration <= 0f || position >= duration ? 1f
                : position <= 0f ? 0f
                : Easing.Evaluate(ease, position / duration);
            _apply(progress);
        }
    }

    /// <summary>
    /// Tweens, intervals and callbacks placed on one timeline.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, Action callback)> _items = new List<(float, Tween, Action)>();
        private float _lastAppendAt;
        private float _previous;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        public Sequence Append(Tween tween)
        {
            _lastAppendAt = duration;
            return Place(duration, tween);
        }

        /// <summary>Starts the tween together with the last appended one.</summary>
        public Sequence Join(Tween tween)
        {
            return Place(_lastAppendAt, tween);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            _items.Add((duration, null, callback));
            return this;
        }

        private Sequence Place(float at, Tween tween)
        {
            tween.sequence = this;
            _items.Add((at, tween, null));
            duration = Math.Max(duration, at + tween.FullDuration);
            return this;
        }

        internal override bool IsTargetGone()
        {
            if (base.IsTargetGone())
                return true;
            foreach (var item in _items)
            {
                if (item.tween != null && item.tween.IsTargetGone())
                    return true;
            }
            return false;
        }

        internal override void Startup()
        {
            _previous = -1f;
        }

        internal override void OnCycleStart(bool restart)
        {
            if (!restart)
                return;
            _previous = -1f;
            foreach (var item in _items)
                item.tween?.Rewind();
        }

        /// <summary>
        /// Moves from the last position to this one: the nested tweens whose span was crossed are
        /// moved, the callbacks crossed are fired (backwards on a yoyo loop).
        /// </summary>
        internal override void Apply(float position)
        {
            bool forward = position >= _previous;
            for (int n = 0; n < _items.Count && active; n++)
            {
                var (at, tween, callback) = _items[forward ? n : _items.Count - 1 - n];
                if (callback != null)
                {
                    if (forward ? at > _previous && at <= position : at < _previous && at >= position)
                        callback();
                    continue;
                }
                float end = at + tween.FullDuration;
                if (forward ? position >= at && _previous < end : position <= end && _previous > at)
                    tween.Goto(Math.Clamp(position - at, 0f, tween.FullDuration));
            }
            _previous = position;
        }
    }

    internal static class Easing
    {
        private const float Back = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutSine: return (1f - (float)Math.Cos(t * Math.PI)) * 0.5f;
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: return 1f + Pow(t - 1f, 2) * ((Back + 1f) * (t - 1f) + Back);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        private static float Pow(float value, int power) => (float)Math.Pow(value, power);

        // Four falling parabolas, each bounce lower than the one before, ending at 1.
        private static float Bounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
                return k * t * t;
            if (t < 2f / 2.75f)
                return k * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f)
                return k * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return k * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }
}

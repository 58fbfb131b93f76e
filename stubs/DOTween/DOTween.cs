// Plain stand-in for DOTween's entry points and tween settings (DG.Tweening) so the game's scripts run here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates tweens and runs the top-level ones on UnityEngine.Host.FrameUpdate; a tween first
    /// moves on the frame after the one that created it.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static bool _hooked;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Lerp(null, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween tween)
        {
            if (!_hooked)
            {
                _hooked = true;
                Host.FrameUpdate += Update;
            }
            tween.createdFrame = Time.frameCount;
            _tweens.Add(tween);
        }

        /// <summary>Kills the top-level tweens whose target is <paramref name="target"/>.</summary>
        internal static void Kill(object target)
        {
            foreach (var tween in _tweens)
            {
                if (tween.target == target)
                    tween.Kill();
            }
        }

        /// <summary>Drops every tween; for UnityEngine.Host.Reset to call.</summary>
        internal static void ResetState()
        {
            _tweens.Clear();
        }

        internal static Tweener Lerp<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            return new Tweener(target, duration, () =>
            {
                T from = getter();
                return p => setter(p == 1f ? endValue : lerp(from, endValue, p));
            });
        }

        private static void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.active || tween.sequence != null || tween.createdFrame == Time.frameCount)
                    continue;
                if (tween.IsTargetGone())
                {
                    tween.Kill();
                    continue;
                }
                tween.elapsed += tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                // Like DOTween's safe mode: a tween that throws is logged and killed, the others run on.
                try
                {
                    tween.Goto(tween.elapsed);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill();
                }
            }
            _tweens.RemoveAll(tween => !tween.active || tween.sequence != null);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }

        /// <summary>An independent tween runs on unscaled time, so it plays while the game is paused.</summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.isIndependentUpdate = isIndependentUpdate;
            return tween;
        }

        public static T SetUpdate<T>(this T tween, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            tween.isIndependentUpdate = isIndependentUpdate;
            return tween;
        }

        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            tween.target = target;
            return tween;
        }

        /// <summary>The tween is killed when <paramref name="gameObject"/> is destroyed.</summary>
        public static T SetLink<T>(this T tween, GameObject gameObject) where T : Tween
        {
            tween.link = gameObject;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, Action action) where T : Tween
        {
            tween.onUpdate = action;
            return tween;
        }
    }
}

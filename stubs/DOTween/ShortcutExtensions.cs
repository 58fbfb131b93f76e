// Plain stand-in for DOTween's shortcut extensions (DG.Tweening) so the game's scripts run here.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens on Unity objects; each has the object it changes as its target, so DOKill stops it.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            return DOTween.Lerp(transform, () => transform.position, v => transform.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOMoveY(this Transform transform, float endValue, float duration)
        {
            return DOTween.Lerp(transform, () => transform.position.y, y =>
            {
                Vector3 position = transform.position;
                position.y = y;
                transform.position = position;
            }, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform transform, float endValue, float duration)
        {
            return DOTween.Lerp(transform, () => transform.localPosition.x, x =>
            {
                Vector3 position = transform.localPosition;
                position.x = x;
                transform.localPosition = position;
            }, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform transform, float endValue, float duration)
        {
            return transform.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            return DOTween.Lerp(transform, () => transform.localScale, v => transform.localScale = v, endValue, duration, Lerp);
        }

        /// <summary>Turns each Euler angle the short way round.</summary>
        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration)
        {
            return new Tweener(transform, duration, () =>
            {
                Vector3 from = transform.rotation.eulerAngles;
                Vector3 turn = new Vector3(ShortTurn(from.x, endValue.x), ShortTurn(from.y, endValue.y), ShortTurn(from.z, endValue.z));
                return p => transform.rotation = Quaternion.Euler(p == 1f ? endValue : from + turn * p);
            });
        }

        /// <summary>
        /// Swings the scale by <paramref name="punch"/> <paramref name="vibrato"/> times, fading to the
        /// start scale; <paramref name="elasticity"/> (0..1) scales the swings to the far side.
        /// </summary>
        public static Tweener DOPunchScale(this Transform transform, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return new Tweener(transform, duration, () =>
            {
                Vector3 from = transform.localScale;
                return p =>
                {
                    float wave = (float)Math.Sin(p * Math.PI * 2 * Math.Max(vibrato, 1));
                    if (wave < 0f)
                        wave *= elasticity;
                    transform.localScale = from + punch * (wave * (1f - p));
                };
            });
        }

        /// <summary>
        /// Shakes the position in the XY plane through random points that fade from
        /// <paramref name="strength"/> to the start position; each turn differs from the opposite
        /// side by up to <paramref name="randomness"/> degrees.
        /// </summary>
        public static Tweener DOShakePosition(this Transform transform, float duration, float strength, int vibrato, float randomness)
        {
            return new Tweener(transform, duration, () =>
            {
                Vector3 from = transform.position;
                var random = new System.Random();
                int count = Math.Max(2, (int)(vibrato * duration));
                var points = new Vector3[count + 1];
                double angle = random.NextDouble() * 360.0;
                for (int i = 1; i < count; i++)
                {
                    angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * randomness;
                    float radius = strength * (1f - (float)i / count);
                    double radians = angle * Math.PI / 180.0;
                    points[i] = new Vector3((float)Math.Cos(radians) * radius, (float)Math.Sin(radians) * radius, 0f);
                }
                return p =>
                {
                    float at = Math.Clamp(p, 0f, 1f) * count;
                    int i = Math.Min((int)at, count - 1);
                    transform.position = p == 1f ? from : from + Lerp(points[i], points[i + 1], at - i);
                };
            });
        }

        public static Tweener DOAnchorPos(this RectTransform transform, Vector2 endValue, float duration)
        {
            return DOTween.Lerp(transform, () => transform.anchoredPosition, v => transform.anchoredPosition = v, endValue, duration,
                (a, b, p) => a + (b - a) * p);
        }

        public static Tweener DOColor(this Image image, Color endValue, float duration)
        {
            return DOTween.Lerp(image, () => image.color, c => image.color = c, endValue, duration, Lerp);
        }

        public static Tweener DOColor(this TMP_Text text, Color endValue, float duration)
        {
            return DOTween.Lerp(text, () => text.color, c => text.color = c, endValue, duration, Lerp);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return DOTween.Lerp(image, () => image.fillAmount, f => image.fillAmount = f, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration)
        {
            return DOTween.Lerp(group, () => group.alpha, a => group.alpha = a, endValue, duration, Lerp);
        }

        /// <summary>Kills the tweens whose target is this component.</summary>
        public static void DOKill(this Component target)
        {
            // DOTween's DOKill also takes a complete flag and returns how many tweens it killed;
            // this stub has neither, so the tweens always stop where they are and the caller gets
            // no count.
            DOTween.Kill(target);
        }

        private static float Lerp(float a, float b, float p) => a + (b - a) * p;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;

        private static Color Lerp(Color a, Color b, float p)
        {
            return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
        }

        private static float ShortTurn(float from, float to)
        {
            float turn = (to - from) % 360f;
            return turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn;
        }
    }
}

// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine objects (a small working replacement written from this project's callers).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Tweens localScale to (endValue, endValue, endValue).</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = new Vector3(endValue, endValue, endValue);
            var tweener = new Tweener(target, duration,
                () => from = target.localScale,
                t => target.localScale = new Vector3(
                    Lerp(from.x, to.x, t),
                    Lerp(from.y, to.y, t),
                    Lerp(from.z, to.z, t)));
            DOTween.Register(tweener);
            return tweener;
        }

        /// <summary>Tweens the material's color.</summary>
        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            Color from = endValue;
            var tweener = new Tweener(target, duration,
                () => from = target.color,
                t => target.color = new Color(
                    Lerp(from.r, endValue.r, t),
                    Lerp(from.g, endValue.g, t),
                    Lerp(from.b, endValue.b, t),
                    Lerp(from.a, endValue.a, t)));
            DOTween.Register(tweener);
            return tweener;
        }

        /// <summary>Tweens the canvas group's alpha.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = endValue;
            var tweener = new Tweener(target, duration,
                () => from = target.alpha,
                t => target.alpha = Lerp(from, endValue, t));
            DOTween.Register(tweener);
            return tweener;
        }

        // Unclamped, so that the Back eases overshoot.
        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }
}

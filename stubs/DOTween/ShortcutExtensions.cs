// Stand-in for the DOTween tween library: the tween shortcuts on engine types that the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's, DOMove, DOLocalMove and DOAnchorPos here take no snapping argument, so
    /// values are never rounded to whole numbers.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { var a = target.position; return f => target.position = Lerp(a, endValue, f); });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { var a = target.localPosition; return f => target.localPosition = Lerp(a, endValue, f); });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => { var a = target.localScale; return f => target.localScale = Lerp(a, endValue, f); });

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, duration, () =>
            {
                var a = target.anchoredPosition;
                return f => target.anchoredPosition = new Vector2(Lerp(a.x, endValue.x, f), Lerp(a.y, endValue.y, f));
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, duration, () => { var a = target.color; return f => target.color = Lerp(a, endValue, f); });

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            To(target, duration, () =>
            {
                var a = target.color.a;
                return f => { var c = target.color; c.a = Lerp(a, endValue, f); target.color = c; };
            });

        // Kills the running tweens of this target; with complete they first jump to their end and call OnComplete.
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> startup) =>
            DOTween.Add(new Tweener(target, duration, startup));

        static float Lerp(float a, float b, float f) => a + (b - a) * f;

        static Vector3 Lerp(Vector3 a, Vector3 b, float f) => new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));

        static Color Lerp(Color a, Color b, float f) => new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f));
    }
}

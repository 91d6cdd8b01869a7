// Stand-in for DOTween's shortcut extension methods (DOMove, DOScale, DOFade, DOColor, ...): the real asset can't be had here.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, where true snaps the tweened values to
        /// whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var from = t.position; return p => t.position = Vector3.Lerp(from, endValue, p); });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, duration, () => { var from = t.localScale; return p => t.localScale = Vector3.Lerp(from, endValue, p); });

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            DOTween.To(t, duration, () =>
            {
                float from = t.localScale.x;
                return p => { var s = t.localScale; s.x = Mathf.Lerp(from, endValue, p); t.localScale = s; };
            });

        /// <summary>Turns to endValue (euler angles); with LocalAxisAdd / WorldAxisAdd endValue is added to the start.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(t, duration, () =>
            {
                if (mode == RotateMode.LocalAxisAdd)
                {
                    var local = t.localRotation;
                    return p => t.localRotation = local * Quaternion.Euler(endValue * p);
                }
                var from = t.rotation;
                var fromEuler = from.eulerAngles;
                if (mode == RotateMode.WorldAxisAdd) return p => t.rotation = Quaternion.Euler(endValue * p) * from;
                return p => t.eulerAngles = p >= 1 ? endValue : Vector3.Lerp(fromEuler, endValue, p);
            });

        /// <summary>Shakes the scale by punch, dying down, and ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            DOTween.To(t, duration, () =>
            {
                // elasticity is ignored in this stub; in DOTween it sets how far the punch swings
                // back past the start.
                var from = t.localScale;
                return p => t.localScale = p >= 1 ? from : from + punch * (Mathf.Sin(p * Mathf.PI * Mathf.Max(1, vibrato)) * (1 - p));
            });

        /// <summary>Kills the tweens of this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    /// <summary>DOTween's UI module: tweens of graphics, canvas groups and rect transforms.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            DOTween.To(g, duration, () => { float from = g.alpha; return p => g.alpha = Mathf.Lerp(from, endValue, p); });

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.To(g, duration, () =>
            {
                float from = g.color.a;
                return p => { var c = g.color; c.a = Mathf.Lerp(from, endValue, p); g.color = c; };
            });

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.To(g, duration, () => { var from = g.color; return p => g.color = Color.Lerp(from, endValue, p); });

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            DOTween.To(image, duration, () => { float from = image.fillAmount; return p => image.fillAmount = Mathf.Lerp(from, endValue, p); });

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var from = t.anchoredPosition; return p => t.anchoredPosition = Vector2.Lerp(from, endValue, p); });
    }
}

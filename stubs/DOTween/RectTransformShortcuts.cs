// Stand-in for DOTween's RectTransform shortcuts (DG.Tweening.ShortcutExtensions46): DOAnchorPosY
// moves the anchored position's y from where it is when the tween starts.
using UnityEngine;

namespace DG.Tweening
{
    public static class RectTransformShortcutExtensions
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            bool started = false;
            float start = 0f;
            return DOTween.To(t =>
            {
                if (!started) { start = target.anchoredPosition.y; started = true; }
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, start + (endValue - start) * t);
            }, duration);
        }
    }
}

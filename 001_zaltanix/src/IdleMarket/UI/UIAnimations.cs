using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The UI's shared show/hide animations for canvas groups: fades, and slides in or out by a
    /// vertical offset of their RectTransform.
    /// </summary>
    public static class UIAnimations
    {
        public static Sequence ShowGroupFadeIn(CanvasGroup group, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(group.DOFade(1f, duration));
            return sequence;
        }

        public static Sequence HideGroupFadeOut(CanvasGroup group, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(group.DOFade(0f, duration));
            return sequence;
        }

        /// <summary>Fades the group in while it slides from offset (pixels below/above) to its place.</summary>
        public static Sequence ShowVerticalIn(CanvasGroup group, float duration, float offset)
        {
            Sequence sequence = ShowGroupFadeIn(group, duration);
            var rect = group.transform as RectTransform;
            if (rect != null)
            {
                Vector2 end = rect.anchoredPosition;
                Vector2 start = end + new Vector2(0, offset);
                rect.anchoredPosition = start;
                sequence.Join(DOTween.To(t => rect.anchoredPosition = Vector2.Lerp(start, end, t), duration));
            }
            return sequence;
        }

        /// <summary>Fades the group out while it slides by offset; resetPosition puts it back once hidden.</summary>
        public static Sequence HideVerticalOut(CanvasGroup group, float duration, float offset, bool resetPosition)
        {
            Sequence sequence = HideGroupFadeOut(group, duration);
            var rect = group.transform as RectTransform;
            if (rect != null)
            {
                Vector2 start = rect.anchoredPosition;
                Vector2 end = start + new Vector2(0, offset);
                sequence.Join(DOTween.To(t => rect.anchoredPosition = Vector2.Lerp(start, end, t), duration));
                if (resetPosition)
                {
                    sequence.AppendCallback(() => rect.anchoredPosition = start);
                }
            }
            return sequence;
        }

        /// <summary>Fades the group in while it slides from offset (pixels left/right) to its place.</summary>
        public static Sequence ShowHorizontalIn(CanvasGroup group, float duration, float offset)
        {
            Sequence sequence = ShowGroupFadeIn(group, duration);
            var rect = group.transform as RectTransform;
            if (rect != null)
            {
                Vector2 end = rect.anchoredPosition;
                Vector2 start = end + new Vector2(offset, 0);
                rect.anchoredPosition = start;
                sequence.Join(DOTween.To(t => rect.anchoredPosition = Vector2.Lerp(start, end, t), duration));
            }
            return sequence;
        }

        /// <summary>Fades the group out while it slides sideways by offset; resetPosition puts it back once hidden.</summary>
        public static Sequence HideHorizontalOut(CanvasGroup group, float duration, float offset, bool resetPosition)
        {
            Sequence sequence = HideGroupFadeOut(group, duration);
            var rect = group.transform as RectTransform;
            if (rect != null)
            {
                Vector2 start = rect.anchoredPosition;
                Vector2 end = start + new Vector2(offset, 0);
                sequence.Join(DOTween.To(t => rect.anchoredPosition = Vector2.Lerp(start, end, t), duration));
                if (resetPosition)
                {
                    sequence.AppendCallback(() => rect.anchoredPosition = start);
                }
            }
            return sequence;
        }
    }
}
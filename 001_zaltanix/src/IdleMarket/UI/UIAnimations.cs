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

        /// <summary>How far above its place a menu's header starts its entrance (pixels).</summary>
        private const float MenuHeaderOffset = 100f;

        /// <summary>A menu's entrance: its header slides down into place while its contents fade in.</summary>
        public static Sequence ShowMenu(CanvasGroup header, CanvasGroup[] contents, float duration)
        {
            Sequence sequence = ShowVerticalIn(header, duration, MenuHeaderOffset);
            foreach (CanvasGroup content in contents)
            {
                sequence.Join(ShowGroupFadeIn(content, duration));
            }
            return sequence;
        }

        /// <summary>A menu's exit: its header slides up (back in place once hidden) while its contents fade out.</summary>
        public static Sequence HideMenu(CanvasGroup header, CanvasGroup[] contents, float duration)
        {
            Sequence sequence = HideVerticalOut(header, duration, MenuHeaderOffset, true);
            foreach (CanvasGroup content in contents)
            {
                sequence.Join(HideGroupFadeOut(content, duration));
            }
            return sequence;
        }
    }
}

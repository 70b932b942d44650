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

        /// <summary>A menu comes in: its header slides down into place, then its areas fade in together.</summary>
        public static Sequence ShowMenu(CanvasGroup header, CanvasGroup[] areas, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(ShowVerticalIn(header, duration, 100f));
            Sequence content = DOTween.Sequence();
            foreach (CanvasGroup area in areas)
            {
                content.Join(ShowGroupFadeIn(area, duration));
            }
            sequence.Append(content);
            return sequence;
        }

        /// <summary>A menu goes out: its areas fade out together, then its header slides up out of sight.</summary>
        public static Sequence HideMenu(CanvasGroup header, CanvasGroup[] areas, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            Sequence content = DOTween.Sequence();
            foreach (CanvasGroup area in areas)
            {
                content.Join(HideGroupFadeOut(area, duration));
            }
            sequence.Append(content);
            sequence.Append(HideVerticalOut(header, duration, 100f, true));
            return sequence;
        }

        /// <summary>The page leaves to the left, onPageChanged fills the next one, which comes in from the right.</summary>
        public static Sequence PaginateToLeft(CanvasGroup page, float duration, System.Action onPageChanged)
        {
            return Paginate(page, duration, -100f, onPageChanged);
        }

        /// <summary>The page leaves to the right, onPageChanged fills the previous one, which comes in from the left.</summary>
        public static Sequence PaginateToRight(CanvasGroup page, float duration, System.Action onPageChanged)
        {
            return Paginate(page, duration, 100f, onPageChanged);
        }

        private static Sequence Paginate(CanvasGroup page, float duration, float offset, System.Action onPageChanged)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(HideHorizontalOut(page, duration / 2, offset, true));
            sequence.AppendCallback(() => onPageChanged?.Invoke());
            sequence.AppendCallback(() => ShowHorizontalIn(page, duration / 2, -offset));
            sequence.AppendInterval(duration / 2);
            return sequence;
        }
    }
}

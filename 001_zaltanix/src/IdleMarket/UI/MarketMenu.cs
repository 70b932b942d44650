/*
 * Initialize runs the InitializeInternal hook and then SubscribeToEventsInternal, so handlers are
 * added once the menu's own setup has run. Show calls Initialize on first use. A second Initialize
 * disposes first, so handlers are not added twice. Show makes the menu active and calls GetFocus
 * before the fade, so it is filled with current data before it appears. While a menu is visible,
 * Update calls Refresh about once a second.
 */
using System;
using Zaltanix.IdleMarket.Events;
using Zaltanix.Messaging;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// A full-screen menu of the market: shown and hidden animated by UISystem (one at a time),
    /// announcing MenuOpentEvent and MenuClosedEvent. Subclasses override the Internal hooks.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class MarketMenu : MonoBehaviour, IDisposable
    {
        protected CanvasGroup CanvasGroup { get; private set; }

        public bool IsInitialized { get; private set; }
        /// <summary>
        /// A menu that is active but faded to alpha 0 counts as hidden, so Update stops refreshing
        /// it.
        /// </summary>
        public bool IsVisible => gameObject.activeSelf && CanvasGroup != null && CanvasGroup.alpha > 0;

        [Inject]
        protected IMessageBus MessageBus { get; private set; }

        [Inject]
        protected UISystem UiSystem { get; private set; }

        public void Initialize()
        {
            if (IsInitialized)
            {
                Dispose();
            }

            CanvasGroup = GetComponent<CanvasGroup>();
            InitializeInternal();
            SubscribeToEventsInternal();
            IsInitialized = true;
        }

        public Sequence Show(float duration = 0.2f)
        {
            if (!IsInitialized)
            {
                Initialize();
            }

            gameObject.SetActive(true);
            GetFocus();
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // Raycasts stay off during the fade and only come back once it has ended, so taps
            // during the animation are ignored.
            sequence.AppendCallback(() => CanvasGroup.blocksRaycasts = false);
            sequence.Append(ShowAnimatedInternal(duration));
            sequence.AppendCallback(() => CanvasGroup.blocksRaycasts = true);
            // The event is sent when the sequence is built, before the fade plays.
            MessageBus.Notify(new MenuOpentEvent(this));
            return sequence;
        }

        public Sequence Hide(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendCallback(() => CanvasGroup.blocksRaycasts = false);
            sequence.Append(HideAnimatedInternal(duration));
            // The object is turned off only after the fade ends; from then on IsVisible is false.
            sequence.AppendCallback(() => gameObject.SetActive(false));
            MessageBus.Notify(new MenuClosedEvent(this));
            return sequence;
        }

        public void Dispose()
        {
            UnSubscribeToEventsInternal();
            // Only handlers are removed; the menu stays on screen, and the next Show initializes
            // it again.
            IsInitialized = false;
        }

        /// <summary>The menu comes on screen: it fills itself with the current data.</summary>
        public virtual void GetFocus()
        {
        }

        protected virtual void InitializeInternal()
        {
        }

        protected virtual Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(CanvasGroup.DOFade(1, duration));
            return sequence;
        }

        protected virtual Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.Append(CanvasGroup.DOFade(0, duration));
            return sequence;
        }

        /// <summary>Refreshes what a shown menu displays (its countdowns), once a second.</summary>
        protected virtual void Refresh()
        {
        }

        /// <summary>
        /// Not reset when the menu hides, so a part-second carries over to the next time it is
        /// shown.
        /// </summary>
        private float _refreshElapsed;

        private void Update()
        {
            if (!IsVisible)
            {
                return;
            }
            _refreshElapsed += Time.deltaTime;
            if (_refreshElapsed >= 1f)
            {
                // Reset to zero rather than reduced by one, so the overshoot is dropped: frames of
                // 0.3s give 0.3, 0.6, 0.9, 1.2 → Refresh, then count again from 0.
                _refreshElapsed = 0f;
                Refresh();
            }
        }

        protected virtual void SubscribeToEventsInternal()
        {
        }

        protected virtual void UnSubscribeToEventsInternal()
        {
        }
    }
}

/*
 * A base popup that fades a CanvasGroup in and out and manages its own event subscriptions.
 * Initialize caches the CanvasGroup, runs the subclass setup hook, then subscribes. Dispose
 * unsubscribes, then runs the teardown hook. Show and Hide wrap the subclass tweens in DOTween
 * sequences that keep raycasts off while the fade runs. Subclasses extend behaviour through the
 * protected virtual hooks. Both a button click and Close() run the subclass close hook before
 * raising OnCloseButtonClicked.
 */
using System;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class MarketPopup : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Checked in both SubscribeToEvents and UnSubscribeToEvents, so the close listener is
        /// added or removed only when this is true at that call.
        /// </summary>
        public bool CanBeClosedManually = true;
        
        /// <summary>
        /// When true, RefreshInternal runs on every SecondElapsedEvent published on the message bus
        /// while the popup is subscribed.
        /// </summary>
        [SerializeField] private bool _refreshEachSecond = false;
        
        [SerializeField]
        protected MarketButton CloseButton;
        
        [HideInInspector]
        public UnityEvent OnCloseButtonClicked;

        protected CanvasGroup CanvasGroup { get; private set; }

        public bool IsInitialized { get; private set; }
        public bool IsSubscribedToEvents { get; private set; }
        /// <summary>
        /// An active popup whose alpha has faded to 0 counts as not visible; activeSelf ignores
        /// inactive parents.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (gameObject.activeSelf)
                {
                    return CanvasGroup.alpha > 0;
                }
                
                return false;
            }
        }

        [Inject]
        protected IMessageBus MessageBus { get; private set; }

        /// <summary>
        /// Calling this on an initialized popup first disposes it, so old subscriptions are removed
        /// and DisposeInternal runs before setup repeats.
        /// </summary>
        public void Initialize()
        {
            if(IsInitialized)
            {
                Dispose();
            }
        
            // Set before InitializeInternal and any Show or Hide, since all of them read
            // CanvasGroup.
            CanvasGroup = GetComponent<CanvasGroup>();

            InitializeInternal();
            
            SubscribeToEvents();

            IsInitialized = true;
        }

        /// <summary>
        /// Raycasts stay off until the ShowInternal sequence completes, so the popup ignores clicks
        /// while it fades in.
        /// </summary>
        public Sequence Show(float duration = 0.2f)
        {
            if(!IsInitialized)
            {
                Debug.LogWarning($"Popup {this} has not been initialized before showing it. Forcing initialization now.");
                this.Initialize();
            }

            Sequence sequence = DOTween.Sequence();
            // The "UI" id groups these tweens so DOTween's id-based calls can act on them
            // together.
            sequence.SetId("UI");
            
            sequence.AppendCallback(() =>
            {
                CanvasGroup.blocksRaycasts = false;
            });

            sequence.Append(ShowInternal(duration));
            
            sequence.AppendCallback(() =>
            {
                CanvasGroup.blocksRaycasts = true;
            });

            return sequence;
        }
        
        /// <summary>
        /// Unlike Show, this does not initialize first, so Initialize must already have set
        /// CanvasGroup; raycasts are left off after the fade.
        /// </summary>
        public Sequence Hide(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            
            sequence.AppendCallback(() =>
            {
                CanvasGroup.blocksRaycasts = false;
            });

            sequence.Append(HideInternal(duration));
            
            sequence.AppendCallback(() =>
            {
                CanvasGroup.blocksRaycasts = false;
            });
            
            return sequence;
        }

        /// <summary>
        /// Any existing subscriptions are removed first, so calling this twice does not register
        /// handlers twice.
        /// </summary>
        public void SubscribeToEvents()
        {
            if(IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            if(_refreshEachSecond)
            {
                MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
            }
            
            if(CloseButton != null && CanBeClosedManually)
            {
                CloseButton.onClick.AddListener(OnCloseButtonClickedEvent);
            }
            
            SubscribeToEventsInternal();
            
            IsSubscribedToEvents = true;
        }

        /// <summary>
        /// Does nothing when not subscribed.
        /// </summary>
        public void UnSubscribeToEvents()
        {
            if(IsSubscribedToEvents)
            {
                if(_refreshEachSecond)
                {
                    MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
                }
                
                if(CloseButton != null && CanBeClosedManually)
                {
                    CloseButton.onClick.RemoveListener(OnCloseButtonClickedEvent);
                }
                
                UnSubscribeToEventsInternal();
                
                IsSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// Has no effect unless initialized, so repeated calls only tear down once.
        /// </summary>
        public void Dispose()
        {
            if(IsInitialized)
            {
                UnSubscribeToEvents();
                DisposeInternal();
                IsInitialized = false;
            }
        }

        /// <summary>
        /// Takes the same path as a click, and runs even when CanBeClosedManually is false.
        /// </summary>
        public void Close()
        {
            OnCloseButtonClickedEvent();
        }

        #region Events
        private void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            RefreshInternal();
        }

        private void OnCloseButtonClickedEvent()
        {            
            // The subclass hook runs before external listeners are notified.
            OnCloseButtonClickedInternal();
            
            OnCloseButtonClicked.Invoke();
        }
        #endregion

        #region Virtual Methods
        protected virtual void InitializeInternal()
        {
        }

        /// <summary>
        /// By default this fades alpha to 1 over duration seconds; overrides must return a sequence
        /// that Show can append.
        /// </summary>
        protected virtual Sequence ShowInternal(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            
            sequence.SetId("UI");
            
            sequence.Append(CanvasGroup.DOFade(1, duration));

            return sequence;
        }
        
        protected virtual Sequence HideInternal(float duration = 0.2f)
        {
            Sequence sequence = DOTween.Sequence();
            
            sequence.SetId("UI");
            
            sequence.Append(CanvasGroup.DOFade(0, duration));

            return sequence;
        }

        protected virtual void SubscribeToEventsInternal()
        {
        }

        protected virtual void UnSubscribeToEventsInternal()
        {
        }

        protected virtual void DisposeInternal()
        {
        }

        protected virtual void OnCloseButtonClickedInternal()
        {
        }

        protected virtual void RefreshInternal()
        {
        }
        #endregion
    }
}

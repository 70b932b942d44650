/*
 * Manages one modal popup at a time over a shared dimmed background, with every fade built as a
 * DOTween sequence tagged "UI". The public Show methods configure a serialized popup instance and
 * pass it to ShowPopup. ShowPopup either opens the popup at once or queues it behind the current
 * one. The popup's close button calls back into HidePopup, which fades the popup out and then
 * opens the next queued request. CurrentPopup is the shared state that decides queueing, answers
 * the visibility queries and picks which popup a close applies to. Selection input is filtered
 * while a popup is open.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI.Popups;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{

    public class PopupsSystem : MonoBehaviour
    {
        #region Inspector variables
        [Header("Paremeters")]
        [SerializeField, Range(0.1f, 1f)] private float _backgroundFadeDuration = 0.2f;
        [SerializeField, Range(0.1f, 1f)] private float _defaultPopupInDuration = 0.2f;
        [SerializeField, Range(0.1f, 1f)] private float _defaultPopupOutDuration = 0.2f;
        /// <summary>
        /// Target alpha for the background when shown; hiding always fades it to 0.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float _backgroundOpacity;

        [Header("Refences")]
        [SerializeField] private CanvasGroup _background;
        [SerializeField] private WatchVIPVideoPopup _watchVIPVideoPopup;
        [SerializeField] private WaitingServerResponsePopup _waitingServerResponsePopup;
        [SerializeField] private LabelPopup _labelPopup;
        [SerializeField] private BinaryChoicePopup _binaryChoicePopup;
        [SerializeField] private WatchVideoForBoosterPopup _watchVideoForBoosterPopup;
        [SerializeField] private FAQPopup _faqPopup;
        [SerializeField] private UserPopup _userPopup;
        [SerializeField] private PrivacyPopup _privacyPopup;
        [SerializeField] private QuantitiesPopup _quantitiesPopup;
        #endregion

        #region Injected variables
        [Inject] private AudioSystem _audioSystem;
        [Inject] protected SelectSystem SelectSystem { get; private set; }
        #endregion

        #region Private variables
        /// <summary>
        /// Holds the latest background tween; each new show or hide kills it first, so a fade-out
        /// started by HidePopup is cut off when a queued popup immediately fades the background
        /// back in.
        /// </summary>
        private Sequence _backgroundSequence;
        /// <summary>
        /// First-in, first-out show requests waiting for the current popup to close, each stored
        /// with its requested in-duration. The same popup can be enqueued more than once, since
        /// ShowPopup only rejects it while it is visible or current.
        /// </summary>
        private readonly System.Collections.Generic.Queue<System.Collections.Generic.KeyValuePair<MarketPopup, float>> _pendingPopups = new System.Collections.Generic.Queue<System.Collections.Generic.KeyValuePair<MarketPopup, float>>();
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes six of the popups, then snaps the background and those popups hidden with
        /// zero duration; HidePopup skips any that are not already visible.
        /// </summary>
        public void Initialize()
        {
            _watchVIPVideoPopup.Initialize();
            _waitingServerResponsePopup.Initialize();
            _faqPopup.Initialize();
            _userPopup.Initialize();
            _privacyPopup.Initialize();
            _quantitiesPopup.Initialize();

            HideBackground(0f);
            HidePopup(_watchVIPVideoPopup, 0f);
            HidePopup(_waitingServerResponsePopup, 0f);
            HidePopup(_faqPopup, 0f);
            HidePopup(_userPopup, 0f);
            HidePopup(_privacyPopup, 0f);
            HidePopup(_quantitiesPopup, 0f);
        }
        public WatchVIPVideoPopup ShowWatchVIPVideoPopup()
        {
            ShowPopup(_watchVIPVideoPopup, _defaultPopupInDuration);
            return _watchVIPVideoPopup;
        } // ShowWatchVIPVideoPopup()
        public WaitingServerResponsePopup ShowWaitingServerResponsePopup()
        {
            ShowPopup(_waitingServerResponsePopup, _defaultPopupInDuration);
            return _waitingServerResponsePopup;
        } // ShowWaitingServerResponsePopup()
        /// <summary>
        /// All three booster methods share one popup instance. The booster type is set before
        /// ShowPopup, so it is applied even when the request is queued or dropped because that
        /// popup is already visible.
        /// </summary>
        public WatchVideoForBoosterPopup ShowWatchVideoForBusBoosterPopup()
        {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Bus);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            return _watchVideoForBoosterPopup;
        }
        public WatchVideoForBoosterPopup ShowWatchVideoForShopsBoosterPopup()
        {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Shops);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            return _watchVideoForBoosterPopup;
        }
        public WatchVideoForBoosterPopup ShowWatchVideoForCheckoutsBoosterPopup()
        {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Checkouts);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            return _watchVideoForBoosterPopup;
        }
        public QuantitiesPopup ShowQuantitiesPopup()
        {
            ShowPopup(_quantitiesPopup, _defaultPopupInDuration);
            // The flag is set whether the popup opened, was queued or was dropped, so
            // CanShowQuantitiesPopup turns false after the first call.
            _quantitiesPopup.HasBeenShownBefore = true;
            return _quantitiesPopup;
        }
        public void ShowErrorPopup()
        {
            ShowLabelPopup("ERROR_TITLE", "ERROR_DESCRIPTION");
        }
        public void ShowLabelPopup(string title, string description, Action onClose = null)
        {
            // The label popup is one shared instance, so its keys and close callback are
            // overwritten on every call, including while an earlier request waits in the queue.
            _labelPopup.TitleKey = title;
            _labelPopup.DescriptionKey = description;
            _labelPopup.OnClose = onClose;
            ShowPopup(_labelPopup, _defaultPopupInDuration);
        }
        public void ShowBinaryChoicePopup(string titleKey, string descriptionKey, Action onAccept = null, Action onCancel = null)
        {
            _binaryChoicePopup.TitleKey = titleKey;
            _binaryChoicePopup.DescriptionKey = descriptionKey;
            _binaryChoicePopup.OnAccept = onAccept;
            _binaryChoicePopup.OnCancel = onCancel;
            ShowPopup(_binaryChoicePopup, _defaultPopupInDuration);
        }
        public void ShowFAQPopup()
        {
            ShowPopup(_faqPopup, _defaultPopupInDuration);
        }
        public void ShowUserPopup()
        {
            ShowPopup(_userPopup, _defaultPopupInDuration);
        }
        public void ShowPrivacyPopup()
        {
            ShowPopup(_privacyPopup, _defaultPopupInDuration);
        }
        public void HideCurrentPopup()
        {
            if (CurrentPopup == null) return;
            // Closing is delegated to the popup's own Close; this method only adds the sound and
            // ignores the call when nothing is current.
            _audioSystem.Play("ui_close_popup");
            CurrentPopup.Close();
        } // HideCurrentPopup()
        public bool HasPopupVisible
        {
            get
            {
                // Reports the current popup's own visibility, and false when none is current; a
                // popup waiting in the queue does not count.
                return (CurrentPopup != null) ? CurrentPopup.IsVisible : false;
            }
        }
        /// <summary>
        /// Dereferences CurrentPopup without a null check, so read it only while a popup is known
        /// to be current.
        /// </summary>
        public bool CanCloseCurrentPopup => CurrentPopup.CanBeClosedManually;
        public bool CanShowQuantitiesPopup => !_quantitiesPopup.HasBeenShownBefore;
        #endregion

        #region Private methods
        private Sequence ShowBackground(float duration)
        {
            Debug.Log("#UI# Showing popups background");

            if (_backgroundSequence != null)
                _backgroundSequence.Kill(false);

            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // The background is activated and starts blocking raycasts before the fade, so input
            // behind it is caught for the whole fade-in.
            sequence.AppendCallback(() =>
            {
                _background.gameObject.SetActive(true);
                _background.blocksRaycasts = true;
            });
            sequence.Append(_background.DOFade(_backgroundOpacity, duration));

            _backgroundSequence = sequence;
            return sequence;
        } // ShowBackground()
        private Sequence HideBackground(float duration)
        {
            Debug.Log("#UI# Hiding popups background");

            if (_backgroundSequence != null)
                _backgroundSequence.Kill(false);

            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // Reverse order of ShowBackground: it fades to 0 first and only then deactivates, so
            // the background keeps catching raycasts until it is fully transparent.
            sequence.Append(_background.DOFade(0f, duration));
            sequence.AppendCallback(() =>
            {
                _background.gameObject.SetActive(false);
                _background.blocksRaycasts = false;
            });

            _backgroundSequence = sequence;
            return sequence;
        } // HideBackground()
        private void ShowPopup(MarketPopup popup, float duration)
        {
            // Repeated requests for the visible or current popup are dropped rather than queued.
            if (popup == null || popup.IsVisible || popup == CurrentPopup) return;
            // Only one popup may be open; a second request waits until the current one hides.
            if (CurrentPopup != null)
            {
                _pendingPopups.Enqueue(new System.Collections.Generic.KeyValuePair<MarketPopup, float>(popup, duration));
                return;
            }

            Debug.Log($"#Popups# Showing popup {popup}");

            popup.Initialize();
            // The listener is added once per showing and removed at the start of that popup's hide
            // sequence in HidePopup.
            popup.OnCloseButtonClicked.AddListener(OnCurrentPopupCloseRequested);

            ShowBackground(_backgroundFadeDuration);
            _audioSystem.Play("ui_open_popup");

            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendCallback(() =>
            {
                // Selection is filtered to INVALID while a popup is open; the hide sequence
                // restores NONE.
                SelectSystem.Filter(SelectController.eType.INVALID);

                popup.gameObject.SetActive(true);
            });
            sequence.Append(popup.Show(duration));
            sequence.Play();

            // Set immediately rather than when the animation ends, so a ShowPopup call made during
            // the fade-in is queued.
            CurrentPopup = popup;
        } // ShowPopup()
        private void HidePopup(MarketPopup popup, float duration)
        {
            if (popup == null || !popup.IsVisible) return;

            Debug.Log($"#Popups# Hidding popup {popup}");

            HideBackground(_backgroundFadeDuration);

            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendCallback(() => { popup.OnCloseButtonClicked.RemoveListener(OnCurrentPopupCloseRequested); });
            sequence.Append(popup.Hide(duration));
            // Deactivate and dispose only after Hide finishes, so the out-animation plays on a
            // live object. Selection comes back only if no queued popup is up by then.
            sequence.AppendCallback(() => { if (CurrentPopup == null) SelectSystem.Filter(SelectController.eType.NONE); popup.gameObject.SetActive(false); popup.Dispose(); });
            sequence.Play();

            // Cleared synchronously, before the out-animation ends. If a queued popup is shown
            // next, CurrentPopup is set again, and the deferred callback skips restoring
            // selection. Example: A closes with B queued. HideBackground starts, B's ShowPopup
            // kills it and fades the background back in, and when A's hide finishes CurrentPopup
            // is B, so selection stays INVALID.
            CurrentPopup = null;
            if (_pendingPopups.Count > 0)
            {
                var next = _pendingPopups.Dequeue();
                ShowPopup(next.Key, next.Value);
            }
        } // HidePopup()

        /// <summary>
        /// Hides whatever is current using the default out-duration, not necessarily the popup
        /// whose button fired.
        /// </summary>
        private void OnCurrentPopupCloseRequested() { HidePopup(CurrentPopup, _defaultPopupOutDuration); }
        #endregion

        #region Properties
        /// <summary>
        /// Null when no popup is open; set by ShowPopup as soon as a popup starts opening and
        /// cleared by HidePopup.
        /// </summary>
        protected MarketPopup CurrentPopup { get; private set; }
        #endregion
    } // Class
} // Namespace

/*
 * Drives the tutorial's speech dialog: it animates the panel in or out and reveals each localized
 * line character by character while a looping typing sound plays. Show runs the full entrance when
 * the dialog is hidden, or swaps only the line when it is already up; either way the work ends in
 * ShowLine. All steps run as DOTween sequences tagged "UI", and the flags _isChangingVisibility
 * and _isPlayingLine, shared with the click handler, decide whether a click finishes the current
 * line, dismisses it, or is ignored. InjectDependencies is optional, because both sound methods
 * return early when no AudioSystem is set.
 */
using System;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Core.Game.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using zaltanix.ui;
using TMPro;

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialDialog : MonoBehaviour
    {
        /// <summary>
        /// Picks which of the four serialized sprites SetFace puts on _face.
        /// </summary>
        public enum Face { Normal, Happy, Worried, Expectating }

        [Header("Parameters")]
        [SerializeField]
        private int _charactersPerSecond;

        [Header("References")]
        [SerializeField]
        private CanvasGroup _backgroundContainer;
        [SerializeField]
        private CanvasGroup _messageContainer;
        [SerializeField]
        private CanvasGroup _characterContainer;
        [SerializeField]
        private CanvasGroup _lineContainer;
        [SerializeField]
        private Button _backgroundButton;
        [SerializeField]
        private TextLocalize _messageLabel;
        [Header("Face")]
        [SerializeField]
        private Image _face;
        [SerializeField]
        private Sprite _normalFaceSprite;
        [SerializeField]
        private Sprite _happyFaceSprite;
        [SerializeField]
        private Sprite _worriedFaceSprite;
        [SerializeField]
        private Sprite _expectatingFaceSprite;

        /// <summary>
        /// Raised by a background click only when no line is still being revealed.
        /// </summary>
        public UnityEvent OnLineDismissed;
        public UnityEvent OnClose;
        public UnityEvent OnLineFinishedDisplaying;

        public bool IsVisible
        { get; private set; }

        [SerializeField]
        private TextMeshProUGUI _label;
        /// <summary>
        /// Holds the most recent line sequence so that a click or the next ShowLine can jump it to
        /// its end.
        /// </summary>
        private Sequence _lineSequence;

        private bool _isSubscribedToEvents;

        /// <summary>
        /// Stays true from the start of ShowLine until the line sequence's final callback runs.
        /// </summary>
        private bool _isPlayingLine;
        /// <summary>
        /// Stays true while a show, line swap or hide animation runs, and makes background clicks
        /// do nothing.
        /// </summary>
        private bool _isChangingVisibility;
        private AudioSystem _audioSystem;

        public void InjectDependencies(AudioSystem audioSystem)
        {
            _audioSystem = audioSystem;
        }

        /// <summary>
        /// Removing the listener before adding it again means repeated calls never register
        /// OnContinueButtonClicked twice on the button.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (_isSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            _backgroundButton.onClick.AddListener(OnContinueButtonClicked);

            _isSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (_isSubscribedToEvents)
            {
                _backgroundButton.onClick.RemoveListener(OnContinueButtonClicked);
                _isSubscribedToEvents = false;
            }
        }

        /// <summary>
        /// Subscribes when Unity starts the component, so clicks work without an outside call.
        /// </summary>
        protected void Start()
        {
            SubscribeToEvents();
        }

        /// <summary>
        /// Works whether or not the dialog is showing: the IsVisible branch picks a full entrance
        /// or just a fade swap of the line.
        /// </summary>
        public void Show(string messageKey, string sheet, Face face = Face.Normal)
        {
            var showSequence = DOTween.Sequence();
            showSequence.SetId("UI");

            // The entrance sets the face and activates the object first, then chains background
            // slide, character fade, a 0.2 s pause and message slide, about 0.8 s before the line
            // begins.
            if (!IsVisible)
            {
                showSequence.AppendCallback(() =>
                {
                    _isChangingVisibility = true;

                    SetFace(face);
                    gameObject.SetActive(true);
                });

                showSequence.Append(UIAnimations.ShowVerticalIn(_backgroundContainer, 0.2f, 100));
                showSequence.Append(UIAnimations.ShowGroupFadeIn(_characterContainer, 0.2f));
                showSequence.AppendInterval(0.2f);
                showSequence.Append(UIAnimations.ShowVerticalIn(_messageContainer, 0.2f, -100));

                showSequence.AppendCallback(() =>
                {
                    _isChangingVisibility = false;
                    // IsVisible becomes true only after the entrance ends, so a Show call made
                    // during the entrance still takes this branch.
                    IsVisible = true;

                    ShowLine(messageKey, sheet, face);
                });
            }
            else
            {
                // Already visible: fades out only the line container, starts the new line, then
                // restores the container.
                showSequence.AppendCallback(() => { _isChangingVisibility = true; });

                showSequence.Append(UIAnimations.HideGroupFadeOut(_lineContainer, 0.2f));

                showSequence.AppendCallback(() =>
                {
                    _isChangingVisibility = false;

                    ShowLine(messageKey, sheet, face);
                });

                // A zero-length fade-in puts the line container back at once, after ShowLine has
                // reset the reveal.
                showSequence.Append(UIAnimations.ShowGroupFadeIn(_lineContainer, 0f));
            }

            showSequence.Play();
        }

        private void ShowLine(string messageKey, string sheet, Face face = Face.Normal)
        {
            _messageLabel.key = messageKey;
            _messageLabel.sheet = sheet;
            _messageLabel.Localize();
            var messageText = Language.Get(messageKey, sheet);

            // Uses the resolved text rather than the key, so the duration follows the text's
            // length in the current language.
            var textDisplayingDuration = messageText.Length / (float)_charactersPerSecond;
            
            _messageLabel.Localize();

            // Complete(true) jumps the earlier line to its end and fires its callbacks, which
            // stops the typing sound and raises OnLineFinishedDisplaying before the new line
            // starts.
            if(_isPlayingLine && (_lineSequence != null) && !_lineSequence.IsComplete())
            {
                _lineSequence.Complete(true);
            }

            // Hides every character so the tween below can count up from zero to the full length.
            _label.maxVisibleCharacters = 0;
            var lineTween = DOTween.To(() => _label.maxVisibleCharacters, x => _label.maxVisibleCharacters = x, messageText.Length, textDisplayingDuration).SetEase(Ease.Linear);
            _isPlayingLine = true;
            var mainSequence = DOTween.Sequence();
            mainSequence.SetId("UI");

            mainSequence.AppendCallback(() => SetFace(face));

            // The sound starts right before the reveal tween and stops right after it, so it lasts
            // as long as the typing.
            mainSequence.AppendCallback(PlayTextSound);
            mainSequence.Append(lineTween);
            mainSequence.AppendCallback(StopTextSound);

            mainSequence.AppendCallback(() =>
            {
                _isPlayingLine = false;
                OnLineFinishedDisplaying.Invoke();
            });

            mainSequence.Play();
            _lineSequence = mainSequence;
        }

        private void SetFace(Face face)
        {
            switch (face)
            {
                case Face.Normal:
                    _face.sprite = _normalFaceSprite;
                    break;
                case Face.Happy:
                    _face.sprite = _happyFaceSprite;
                    break;
                case Face.Worried:
                    _face.sprite = _worriedFaceSprite;
                    break;
                case Face.Expectating:
                    _face.sprite = _expectatingFaceSprite;
                    break;
            }
        }

        private void PlayTextSound()
        {
            if(_audioSystem == null)
            {
                return;
            }
            
            // Looping playback keeps the sound going until StopTextSound stops the same clip name.
            _audioSystem.Play("dialog_text_write", AudioSystem.ECategory.SFX, 1f, AudioSystem.EPlayMode.Looping, AudioSystem.EPriority.Medium);
        }

        private void StopTextSound()
        {
            if(_audioSystem == null)
            {
                return;
            }
            
            _audioSystem.Stop("dialog_text_write");
        }

        /// <summary>
        /// Hides in the reverse order of the entrance; the object is deactivated only once all
        /// three animations are done.
        /// </summary>
        public void Hide(Action onFinished = null)
        {
            var hideSequence = DOTween.Sequence();
            hideSequence.SetId("UI");

            hideSequence.AppendCallback(() => { _isChangingVisibility = true; });

            hideSequence.Append(UIAnimations.HideVerticalOut(_messageContainer, 0.2f, -100, true));
            hideSequence.Append(UIAnimations.HideGroupFadeOut(_characterContainer, 0.2f));
            hideSequence.Append(UIAnimations.HideVerticalOut(_backgroundContainer, 0.2f, -100, false));

            hideSequence.AppendCallback(() =>
            {
                _isChangingVisibility = false;
                // Resets the reveal so a later entrance does not flash the old text in full.
                _label.maxVisibleCharacters = 0;

                IsVisible = false;
                gameObject.SetActive(false);

                // OnClose fires before the caller's onFinished callback.
                OnClose.Invoke();

                onFinished?.Invoke();
            });

            hideSequence.Play();
        }

        /// <summary>
        /// First click while a line is typing completes it at once; the next click raises
        /// OnLineDismissed.
        /// </summary>
        private void OnContinueButtonClicked()
        {
            if (_isChangingVisibility)
            {
                return;
            }

            if (_isPlayingLine && (_lineSequence != null) && !_lineSequence.IsComplete())
            {
                _lineSequence.Complete(true);
            }
            else
            {
                OnLineDismissed.Invoke();
            }
        }
    }
}

/*
 * Decides whether to show the store review popup, and shows it, keeping its state in PlayerPrefs
 * so it survives restarts. A request is dropped once three popups have been counted or the player
 * has accepted, but its callback still runs. Otherwise the Android path raises the ask count and
 * opens a two-choice popup. Besides explicit AskForReview calls, the constructor subscribes to
 * shop build events. A generator reaching level 1 then triggers a request when the
 * ask-on-shop-build flag is set and no tutorial is running.
 */
using System;
using System.Diagnostics;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class ReviewSystem
    {
        #region Rules

        private const int AskCountMax = 3;

        #endregion

        #region Query

        protected MarketSystem MarketSystem { get; private set; }
        protected UISystem UISystem { get; private set; }
        protected IMessageBus MessageBus { get; private set; }
        protected TutorialSystem TutorialSystem { get; private set; }

        /// <summary>
        /// Missing PlayerPrefs keys read as 0, so on a first run this flag is false, AskCount is 0
        /// and HasReviewed is false.
        /// </summary>
        public bool HasToAskForReviewOnShopBuild
        {
            get { return PlayerPrefs.GetInt(AskForReviewOnShopBuildKey) == 1; }
            set { PlayerPrefs.SetInt(AskForReviewOnShopBuildKey, value ? 1 : 0); }
        }
        public int AskCount
        {
            get { return PlayerPrefs.GetInt(AskCountKey); }
            private set { PlayerPrefs.SetInt(AskCountKey, value); }
        }

        public bool HasReviewed
        {
            get { return PlayerPrefs.GetInt(HasReviewedKey) == 1; }
            private set { PlayerPrefs.SetInt(HasReviewedKey, value ? 1 : 0); }
        }

        #endregion

        #region Data

        private const string AskForReviewOnShopBuildKey = "REVIEW_ASK_ON_SHOP_BUILD";
        private const string ReviewTitleKey = "REVIEW_TITLE";
        private const string ReviewMessageKey = "REVIEW_DESCRIPTION";
        private const string AskCountKey = "REVIEW_ASK_COUNT";
        private const string HasReviewedKey = "REVIEW_HAS_REVIEWED";
        private const string GooglePlayAppURL = "market://details?id=YOUR_APP_PACKAGE_ID";

        #endregion

        #region Public

        public ReviewSystem(
            MarketSystem marketSystem, 
            UISystem uiSystem, 
            IMessageBus messageBus,
            TutorialSystem tutorialSystem)
        {
            MarketSystem = marketSystem;
            UISystem = uiSystem;
            MessageBus = messageBus;
            TutorialSystem = tutorialSystem;
            MessageBus.Subscribe<ShopBuildEvent>(OnGeneratorLeveledUp);
        }

        public void AskForReview(Action onFinished = null)
        {
            // Either guard ends the request but still invokes onFinished, so a caller waiting on
            // the callback, such as the PlayMaker review action, can still finish; with three
            // popups counted, 3 >= 3 drops it.
            if (AskCount >= AskCountMax)
            {
                Debug.Log("#Review# Review has been asked too many times. Ignoring review request.");
                onFinished?.Invoke();
                return;
            }

            if (HasReviewed)
            {
                Debug.Log("#Review# User has already reviewed the game. Ignoring review request.");
                onFinished?.Invoke();
                return;
            }

            AskForAndroidReview(onFinished);
        }
        
        private void OnGeneratorLeveledUp(IMessageBusEvent eventData)
        {
            // Both conditions are read on every event, so setting the flag later or finishing a
            // tutorial enables prompts without resubscribing.
            if (!HasToAskForReviewOnShopBuild || TutorialSystem.IsAnyTutorialRunning)
            {
                return;
            }

            var upgradedEventData = eventData as ShopBuildEvent;
            if (upgradedEventData != null)
            {
                // The event's generator is resolved to its model by id; only level 1 passes, so
                // later upgrades of the same generator do not prompt.
                GeneratorModel generatorModel = MarketSystem.FindModel(upgradedEventData.Generator.GetId());
                if (generatorModel != null && generatorModel.level == 1)
                {
                    OnShopBuilt(generatorModel);
                }
            }
        }

        /// <summary>
        /// The model is not used; each qualifying build leads to the same AskForReview call with no
        /// callback.
        /// </summary>
        private void OnShopBuilt(GeneratorModel model)
        {
            AskForReview();
        }

        #endregion

        #region Private

        [Conditional("UNITY_ANDROID")]
        private void AskForAndroidReview(Action onFinished = null)
        {
            // The count rises before the popup appears, so a shown popup uses up an attempt
            // whether or not the player accepts; a build without the call counts no ask.
            AskCount++;
            // The first callback is the accept path: it records the review, opens GooglePlayAppURL
            // and hides the popup; the second only reports completion.
            UISystem.Popups.ShowBinaryChoicePopup(ReviewTitleKey, ReviewMessageKey, () =>
            {
                HasReviewed = true;
                Application.OpenURL(GooglePlayAppURL);
                UISystem.Popups.HideCurrentPopup();
                onFinished?.Invoke();
            }, () =>
            {
                onFinished?.Invoke();
            });
        }
        
        #endregion
    }
}

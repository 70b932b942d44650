/*
 * Decides at startup whether to show the welcome-back menu for money earned offline. First logins
 * and sessions with a tutorial pending or running skip the menu, hide the splash screen and
 * complete. Otherwise it simulates market production from the stored timestamp to the current
 * server time into moneyPending. When at least MIN_TIME has passed and something was earned, the
 * menu is shown and the task completes when it closes. Otherwise the earnings go straight into
 * money. In every path the splash screen is faded out and its scene unloaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;

using DG.Tweening;

namespace zaltanix.idlechoco
{
    using coreserver.controllers;
    using kernel;
    using corebase.user;
    using game.ui;

    public class TaskShowWelcomeBackMenu : taskmanager.Task
    {
        /// <summary>
        /// Equals 120, measured against the difference of two server timestamps.
        /// </summary>
        const int MIN_TIME = (60 * 2);

        [Inject]
        private GameplaySystem _gameplaySystem;

        [Inject]
        private UISystem _uiSystem;

        [Inject]
        private ServerTimeController _serverTimeController;

        [Inject(Id = "localplayer")]
        private UserModel _userModel;
        
        [Inject]
        private KernelSettings _kernelSettings;

        [Inject]
        private MarketSystem _marketSystem;

        [Inject]
        private Zaltanix.Frameworks.Assertion.Systems.AssertionSystem _assertionSystem;

        [Inject]
        protected TutorialSystem TutorialSystem { get; private set; }

        protected override void DoStart()
        {
            // The market model's timestamp serves as the last time online; a negative value marks
            // a first login.
            int timeOffline = _gameplaySystem.GetMarketModel().timestamp;
            int currentTime = _serverTimeController.GetServerTimestamp();
            double oldMoney = _gameplaySystem.GetMarketModel().money;
            bool isFirstLogin = (timeOffline < 0);            
            // True only when no tutorial should start and none is running.
            bool isNoTutorial = !TutorialSystem.ShouldStartAnyTutorial() && !TutorialSystem.IsAnyTutorialRunning;

            if (isFirstLogin || !isNoTutorial)
            {
                FinishWithoutShowingMenu();
                return;
            }

            if (!isFirstLogin)
            {
                // Debug override in hours: a value of 3 sets the stored timestamp 3 * 60 * 60 =
                // 10800 before now, so offline production covers three hours.
                if (_kernelSettings.forceTimeElapsed > 0)
                {
                    int seconds = _kernelSettings.forceTimeElapsed * 60 * 60;
                    _gameplaySystem.GetMarketModel().timestamp = _serverTimeController.GetServerTimestamp() - seconds;
                    timeOffline = _gameplaySystem.GetMarketModel().timestamp;
                }

                //Force pending money recalculation, money earned offline
                try
                {
                    // If the simulation throws, the assertion system reports it and moneyPending
                    // keeps whatever value it already had.
                    _gameplaySystem.GetMarketModel().moneyPending = _marketSystem.SimulateMarketProduction(timeOffline, currentTime);
                }
                catch (System.Exception e)
                {
                    _assertionSystem.IsEqual(0, 1, "Failed SimulateMarketProduction " + e.ToString());
                }

                double moneyEarned = _gameplaySystem.GetMarketModel().moneyPending;
                int timeElapsed = (currentTime - timeOffline);

                // For example, 300 elapsed with 50 earned shows the menu, while 90 elapsed or 0
                // earned adds the money silently.
                bool shouldShowMenu = 
                    timeElapsed >= MIN_TIME &&
                    moneyEarned > 0 &&
                    isNoTutorial;

                if (shouldShowMenu)
                {
                    ShowMenuAndFinishWhenClosed(oldMoney, moneyEarned, timeElapsed);
                }
                else
                {
                    AddPendingMoneyAndFinish(moneyEarned);
                }
            }
        }

        /// <summary>
        /// Moves the pending amount into money and zeroes moneyPending, so it is not counted twice.
        /// </summary>
        private void AddPendingMoneyAndFinish(double moneyEarned)
        {
            Debug.Log("#UI# Welcome back menu can't be shown or there is no need to show it. Adding money in the background.");

            _gameplaySystem.GetMarketModel().money += moneyEarned;
            _gameplaySystem.GetMarketModel().moneyPending = 0;

            DisableSplashScreen();
            Complete();
        }

        private void ShowMenuAndFinishWhenClosed(double oldMoney, double moneyEarned, int timeElapsed)
        {
            Debug.Log("#UI# Welcome back menu should and can be shown. Showing and waiting it to close.");
            // The first callback given fades out the splash screen and the second completes the
            // task.
            _uiSystem.ShowWelcomeBackMenu(oldMoney, timeElapsed, moneyEarned, () =>
            {
                DisableSplashScreen();
            },
            () =>
            {
                Complete();
            });
        }

        private void FinishWithoutShowingMenu()
        {
            Debug.Log("#UI# Welcome back menu shouldn't be shown. Not showing it.");
            DisableSplashScreen();
            Complete();
        }

        private void DisableSplashScreen()
        {
            // Fades the splash canvas group to 0 over one second with DOTween, then unloads the
            // scene at build index 0; if no SplashScreen exists, nothing happens.
            SplashScreen splashScreen = Object.FindObjectOfType(typeof(SplashScreen)) as SplashScreen;
            if (splashScreen != null)
                splashScreen.canvasGroup.DOFade(0, 1).OnComplete(delegate(){
                    SceneManager.UnloadSceneAsync(0);
                });
        }
    }
}

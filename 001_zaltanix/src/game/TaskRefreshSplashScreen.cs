/*
 * Drives the splash screen during startup and reacts to login errors from the global message bus.
 * After injection it subscribes to LoginErrorEvent and sets up the new-version popup hidden, and
 * it unsubscribes when destroyed. DoStart triggers the splash screen's enter button behaviour and
 * completes. A login error requiring a client update stops the kernel's tasks and shows the popup
 * with the app version. Any other error is shown on the splash screen.
 */
using UnityEngine;

using DG.Tweening;

using Zenject;

using zaltanix.kernel;
using zaltanix.corebase;
using zaltanix.game.ui;

using Zaltanix.Messaging;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Market;

namespace zaltanix.game
{
    public class TaskRefreshSplashScreen : taskmanager.Task
    {
        public SplashScreen splashScreen;

        [SerializeField]
        private NewVersionPopup _newVersionPopup;

        [Inject]
        IGameStaticModel _gameData;

        [Inject]
        Zaltanix.Kernel.IMessageBusGlobalSubscriber _messageBus;

        [Inject]
        GameSettings _gameSettings;

        [Inject]
        private Kernel _kernel;
        /// <summary>
        /// Runs as an injection method, so the bus and popup setup only happen once the injected
        /// fields are set.
        /// </summary>
        [Inject]
        private void OnInject()
        {
            _messageBus.SubscribeToGlobalBus<LoginErrorEvent>(OnLoginError);
            _newVersionPopup.Initialize();
            _newVersionPopup.Hide(0);
        }

        void OnDestroy()
        {
            _messageBus.UnSubscribeFromGlobalBus<LoginErrorEvent>(OnLoginError);
        }

        protected override void DoStart()
        {          
            splashScreen.OnEnterButtonClick();
            Complete();
        }

        public void OnLoginError(IMessageBusEvent busEvent)
        {
            LoginErrorEvent loginError = (LoginErrorEvent)busEvent;

            if (loginError.errorCode == ErrorCodes.ClientVersionRequireUpdate)
            {
                ForceUpdate();
            }
            else
            {
                // With errorCode 7 and result "timeout", the text reads "ERROR 7" with "(timeout)"
                // on the next line.
                string errorMessage = "ERROR " + loginError.errorCode + "\n(" + loginError.result + ")";
                // Code 4 replaces that text with the localized UI_CONNECTION_ERROR string from the
                // UI group.
                if(loginError.errorCode == 4)
                {
                    errorMessage = global::Language.Get("UI_CONNECTION_ERROR", "UI");
                }

                splashScreen.ShowError(errorMessage);
            }
        }

        protected virtual void ForceUpdate()
        {
            // Tasks are stopped before the popup appears, so startup does not go on past the
            // update prompt.
            _kernel.StopTasks();

            _newVersionPopup.Show(1.0f);
            _newVersionPopup.Version = _gameSettings.APP_VERSION.ToString();
        }
    }
}

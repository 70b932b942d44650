/*
 * Watches for conditions that should reset the game and starts one of two TaskManagers in
 * response. restartTasks runs on a sync error event, a manual call, an editor shortcut, or a pause
 * that lasted too long in server time; inactivityTasks runs after too long without a touch on
 * mobile. The pause check stores server time on losing focus and compares it on regaining focus,
 * while the inactivity check compares Time.time with the last touch each frame. Both checks are
 * gated by flags; inactivity tracking starts disabled until something sets the property false, as
 * TaskEnableInactivityCheck does.
 */
using Zaltanix.Kernel;
using UnityEngine;
using Zenject;
using taskmanager = zaltanix.taskmanager;
using zaltanix.coreserver.controllers;
using corebase = zaltanix.corebase;
using zaltanix.corebase.user;
using System;
using System.Diagnostics;

namespace zaltanix.kernel
{
    public class RestartManager : MonoBehaviour
    {
        public taskmanager.TaskManager restartTasks;
        public taskmanager.TaskManager inactivityTasks;

        /// <summary>
        /// False between losing and regaining focus; the editor shortcut reads it to toggle between
        /// the two.
        /// </summary>
        public bool HasFocus { get; private set; }

        /// <summary>
        /// Starts true, so no inactivity restart can happen until the property is set to false.
        /// </summary>
        private bool _isInactivityCheckDisabled = true;
        /// <summary>
        /// Server time captured when focus was lost. It stays default until the first loss, which
        /// makes OnGameGainsFocus skip its check.
        /// </summary>
        private DateTime _pauseStartedTime;
        /// <summary>
        /// Time.time of the last press or release, or of the last frame in which the check was
        /// disabled.
        /// </summary>
        private float _lastTouchTime;

        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject] private KernelSettings _kernelSettings;
        [Inject] private ServerTimeController _serverTime;
        [Inject(Id = "localplayer")] private UserModel _user;

        [Inject]
        private void OnInject()
        {
            HasFocus = true;
            // Any SyncErrorEvent on the global bus leads to a full Restart.
            _messageBus.SubscribeToGlobalBus<corebase.SyncErrorEvent>(OnSyncError);
        }

        private void OnDestroy()
        {
            _messageBus.UnSubscribeFromGlobalBus<corebase.SyncErrorEvent>(OnSyncError);
        }

        protected virtual void OnSyncError(Zaltanix.Messaging.IMessageBusEvent busEvent)
        {
            Debug.LogError("Sync Error event received");
            Restart();
        }

        /// <summary>
        /// Complete restart by manual call
        /// </summary>
        public void Restart()
        {
            // Re-arms the pause check and disables inactivity tracking, so an inactivity timeout
            // cannot fire during the restart.
            isMinimizedCheckDisabled = false;
            isInactivityCheckDisabled = true;
            restartTasks.StartTasks();
        }

        public void RestartByMinimizedTimeout()
        {
            Debug.Log("#Kernel# Restarting due to minimized timeout.");
            isMinimizedCheckDisabled = false;
            isInactivityCheckDisabled = true;
            restartTasks.StartTasks();
        }

        public void RestartByInactivityTimeout()
        {
            Debug.Log("#Kernel# Restarting due to inactivity timeout.");
            // Unlike the other restarts, this leaves the minimized check as it is.
            isInactivityCheckDisabled = true;
            inactivityTasks.StartTasks();
        }

        /// <summary>
        /// When true, regaining focus never triggers a restart.
        /// </summary>
        public bool isMinimizedCheckDisabled { get; set; }

        public bool isInactivityCheckDisabled
        {
            get { return _isInactivityCheckDisabled; }
            // Every change also resets the touch clock, so re-enabling the check cannot fire at
            // once on a stale touch time.
            set
            {
                _isInactivityCheckDisabled = value;
                _lastTouchTime = Time.time;
            }
        }

        private void Update()
        {
            // Restart by editor keyboard
            ProcessEditorInput();

            // Device input is responsible for calculating user inactivity
            ProcessDeviceInput();
        }

        /// <summary>
        /// The call in Update is removed from builds outside the editor.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private void ProcessEditorInput()
        {
            if (!Input.GetKey(KeyCode.LeftShift))
                return;

            // Shift+Ctrl+R simulates losing or regaining focus; Shift+R alone restarts.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetKeyDown(KeyCode.R))
                {
                    if (HasFocus)
                    {
                        OnGameLosesFocus();
                    }
                    else
                    {
                        OnGameGainsFocus();
                    }
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.R))
                {
                    Restart();
                }
            }
        }

        /// <summary>
        /// Calculates user inactivity for some devices
        /// </summary>
        [Conditional("UNITY_IOS")]
        [Conditional("UNITY_ANDROID")]
        private void ProcessDeviceInput()
        {
            // Calls remain only in iOS and Android builds; nothing happens until the user model
            // and settings are injected.
            if (_user == null || _kernelSettings == null)
                return;

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {
                _lastTouchTime = Time.time;
            }

            // Measured before the disabled branch resets the clock.
            float deltaFromLastInteraction = Time.time - _lastTouchTime;

            if (isInactivityCheckDisabled)
            {
                _lastTouchTime = Time.time;
            }
            else if (!_user.isTutorialRunning && !Input.GetMouseButton(0))
            {
                // Counted only while no tutorial runs and no finger is held down. With the last
                // touch at 100 s and a limit of 60, it fires on the first frame after 160 s, and
                // the restart then disables the check.
                if (deltaFromLastInteraction > _kernelSettings.maxInactivityDuration)
                {
                    RestartByInactivityTimeout();
                }
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                OnGameLosesFocus();
            }
            else
            {
                OnGameGainsFocus();
            }
        }

        private void OnGameLosesFocus()
        {
            // Without the server time controller, the pause start is not recorded and HasFocus
            // stays true.
            if (_serverTime == null)
                return;

            _pauseStartedTime = _serverTime.GetServerTime();
            HasFocus = false;
            Debug.Log("#Kernel# Detected game has lost focus. Saving current time.");
        }

        private void OnGameGainsFocus()
        {
            HasFocus = true;

            // Skipped while the check is disabled or when no pause was ever recorded.
            if (isMinimizedCheckDisabled || _serverTime == null || _kernelSettings == null || _pauseStartedTime == default)
                return;

            var currentTime = _serverTime.GetServerTime();
            // Server time is used on both sides: paused at server second 1000 and resumed at 1090
            // gives 90 s, which is over the default 60, so a restart follows.
            double deltaFromPause = currentTime.Subtract(_pauseStartedTime).TotalSeconds;
            Debug.Log($"#Kernel# Detected game has gained focus. {deltaFromPause} seconds has passed since last focus. Timeout at {_kernelSettings.maxMinimizedDuration}");

            if (deltaFromPause > _kernelSettings.maxMinimizedDuration)
            {
                RestartByMinimizedTimeout();
            }
        }
    }
}

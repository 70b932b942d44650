/*
 * Task that first asks the geo-IP service to localize the player. It then registers a new user
 * when no local id is stored and no forced id is configured, and logs in otherwise. Success on
 * either path notifies LoginOkEvent on the message bus and completes the task; failure notifies
 * LoginErrorEvent and leaves the task incomplete.
 */
using Zaltanix.Kernel;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskLoginOrRegister : Task
    {
        [Inject] private IGameStaticModel _gameData;
        [Inject] private ICallUserController _callUserController;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
        [Inject] private GameSettings _gameSettings;
        [Inject] private DiContainer _zenject;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject] private ICallGeoIp _callGeoIp;

        protected override void DoStart()
        {
            // Fills the injected fields of the local player's dynamic model before the server
            // calls start.
            _zenject.Inject(_dynamicModel);
            // Both the success and the failure callback continue to AfterGeoIp, so a geo-IP
            // failure does not block login; the result object itself is not used.
            _callGeoIp.Localize((result) => { AfterGeoIp(result); }, () => { AfterGeoIp(null); });
        }

        private void AfterGeoIp(GeoIpResult result)
        {
            if (_gameData.LocalUserId == "" && !_serverSettings.ForceUserId)
            {
                DoRegister();
            }
            else
            {
                DoLogin();
            }
        }

        protected void DoRegister()
        {
            _callUserController.Register(() =>
            {
                _messageBus.Notify<LoginOkEvent>(new LoginOkEvent());
                Complete();
            }, (result, errorCode) =>
            {
                LoginErrorEvent data = new LoginErrorEvent(result, errorCode);
                _messageBus.Notify<LoginErrorEvent>(data);
            }, _callGeoIp.geoData);
        }

        protected void DoLogin()
        {
            _callUserController.Login(() =>
            {
                _messageBus.Notify<LoginOkEvent>(new LoginOkEvent());
                Complete();
            }, (result, errorCode) =>
            {
                // With a forced user id and forced register, a failed login falls back to
                // registering; otherwise the error is reported and the task stays incomplete.
                if (_serverSettings.ForceUserId && _serverSettings.ForceRegister)
                {
                    DoRegister();
                }
                else
                {
                    LoginErrorEvent data = new LoginErrorEvent(result, errorCode);
                    _messageBus.Notify<LoginErrorEvent>(data);
                }
            }, _callGeoIp.geoData);
        }
    }
}

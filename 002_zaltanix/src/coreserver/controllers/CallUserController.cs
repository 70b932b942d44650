using System;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Registers a new user or logs the stored one in, then keeps the user id, the session and
    /// the server time of the reply.
    /// </summary>
    public class CallUserController : ICallUserController
    {
        [Inject] private CallFactory _callFactory;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject] private IGameStaticModel _gameData;
        [Inject] private ServerTimeController _serverTime;
        [Inject(Id = "localplayer")] private UserModel _user;

        public void Register(Action onOk, Action<int, int> onFail, GeoIpResult geoData)
        {
            CallRegister call = _callFactory.Create<CallRegister>();
            call.country = geoData?.country ?? "";
            call.Call(reply =>
            {
                KeepLogin(call.id_user, call.session, call.time);
                onOk?.Invoke();
            }, reply => onFail?.Invoke(reply.result, reply.errorCode));
        }

        public void Login(Action onOk, Action<int, int> onFail, GeoIpResult geoData)
        {
            CallLogin call = _callFactory.Create<CallLogin>();
            call.idUser = _serverSettings.ForceUserId ? _serverSettings.UserId : _gameData.LocalUserId;
            call.country = geoData?.country ?? "";
            call.Call(reply =>
            {
                KeepLogin(call.id_user, call.session, call.time);
                onOk?.Invoke();
            }, reply => onFail?.Invoke(reply.result, reply.errorCode));
        }

        private void KeepLogin(string userId, string session, int time)
        {
            _gameData.LocalUserId = userId;
            _user.id_user = userId;
            _serverSettings.session = session;
            _serverTime.SetServerTime(time);
        }
    }
}

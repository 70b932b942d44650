using System;
using Newtonsoft.Json.Linq;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.coreserver.downloader;
using zaltanix.json;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Registers a new user or logs the stored one in, then keeps the user id, the session and
    /// the server time of the reply, fills the local player's dynamic model from the reply's data
    /// and loads the static data bundle it names (the cached or shipped copy whose MD5 matches,
    /// else downloaded from the server and saved for the next boot).
    /// </summary>
    public class CallUserController : ICallUserController
    {
        private const int DOWNLOAD_RETRIES = 3;

        [Inject] private CallFactory _callFactory;
        [Inject] private CoreServerSettings _serverSettings;
        [Inject] private IGameStaticModel _gameData;
        [Inject] private ServerTimeController _serverTime;
        [Inject(Id = "localplayer")] private UserModel _user;
        [Inject(Id = "localplayer")] private IGameDynamicModel _dynamicModel;
        [Inject] private IJsonSystem _jsonSystem;
        [Inject] private IGenericDownloader _downloader;

        public void Register(Action onOk, Action<int, int> onFail, GeoIpResult geoData)
        {
            OpenSession(_callFactory.Create<CallRegister>(), onOk, onFail, geoData);
        }

        public void Login(Action onOk, Action<int, int> onFail, GeoIpResult geoData)
        {
            CallLogin call = _callFactory.Create<CallLogin>();
            call.idUser = _serverSettings.ForceUserId ? _serverSettings.UserId : _gameData.LocalUserId;
            OpenSession(call, onOk, onFail, geoData);
        }

        private void OpenSession(CallUserSession call, Action onOk, Action<int, int> onFail, GeoIpResult geoData)
        {
            call.country = geoData?.country ?? "";
            call.Call(reply =>
            {
                KeepLogin(call.id_user, call.session, call.time);
                LoadGameData(call.data, call.gamedata, call.gamedata_crc, onOk, onFail);
            }, reply => onFail?.Invoke(reply.result, reply.errorCode));
        }

        private void KeepLogin(string userId, string session, int time)
        {
            _gameData.LocalUserId = userId;
            _user.id_user = userId;
            _serverSettings.session = session;
            _serverTime.SetServerTime(time);
        }

        private void LoadGameData(JObject data, string bundleName, string crc, Action onOk, Action<int, int> onFail)
        {
            if (data != null)
            {
                _jsonSystem.PopulateObject(data.ToString(), _dynamicModel);
            }
            if (string.IsNullOrEmpty(bundleName) || _gameData.UseBundleInCache(_gameData, bundleName, crc))
            {
                onOk?.Invoke();
                return;
            }
            _downloader.DownloadText(_serverSettings.serverURL + "Bundles/" + bundleName, DOWNLOAD_RETRIES, 0f, content =>
            {
                if (_gameData.SetAndSave(_gameData, bundleName, crc, content))
                {
                    onOk?.Invoke();
                }
                else
                {
                    onFail?.Invoke(0, ErrorCodes.ResultCallError);
                }
            }, responseCode => onFail?.Invoke(0, ErrorCodes.ConnectionError));
        }
    }
}

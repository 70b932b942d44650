using System;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Register and login; the fail callback gets the call's result and error code.
    /// </summary>
    public interface ICallUserController
    {
        void Register(Action onOk, Action<int, int> onFail, GeoIpResult geoData);
        void Login(Action onOk, Action<int, int> onFail, GeoIpResult geoData);
    }
}

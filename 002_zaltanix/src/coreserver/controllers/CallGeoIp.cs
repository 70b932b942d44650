/*
 * Asks the server for the player's country via CallGeoIpLocate and keeps the last successful
 * answer, which Register or Login can send on.
 */
using System;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Asks the server where the player connects from and keeps the answer.
    /// </summary>
    public class CallGeoIp : ICallGeoIp
    {
        [Inject] private CallFactory _callFactory;

        /// <summary>
        /// Stays null until a call succeeds; a failure keeps the previous answer.
        /// </summary>
        public GeoIpResult geoData { get; private set; }

        public void Localize(Action<GeoIpResult> onOk, Action onFail)
        {
            CallGeoIpLocate call = _callFactory.Create<CallGeoIpLocate>();
            call.Call(reply =>
            {
                geoData = new GeoIpResult { country = call.country };
                onOk?.Invoke(geoData);
            }, reply => onFail?.Invoke());
        }
    }
}

/*
 * Geo-IP lookup: Localize calls onOk with a GeoIpResult, else onFail.
 */
using System;

namespace zaltanix.coreserver.controllers
{
    public interface ICallGeoIp
    {
        GeoIpResult geoData { get; }
        void Localize(Action<GeoIpResult> onOk, Action onFail);
    }
}

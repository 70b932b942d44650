using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Asks the server where the request comes from.
    /// </summary>
    public class CallGeoIpLocate : CallBase
    {
        public string country;

        [Inject]
        public void OnInject()
        {
            command = "/User/GeoIp";
        }
    }
}

using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.IdleMarket.Calls
{
    /// <summary>
    /// Claims a paid in-app's reward on the server (session of the injected settings).
    /// </summary>
    public class CallClaimInapp : CallBase
    {
        public class Factory : CallCreator<CallClaimInapp>
        {

        }

        [Inject] public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/InApp/Claim";
        }
    }
}

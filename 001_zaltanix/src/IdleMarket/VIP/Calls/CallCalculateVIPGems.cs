/*
 * Server call sent before a VIP gem reward: once Zenject has injected the settings it adds the
 * session parameter and sets the command, and VIPSystem reads prizeGems from it on success.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.IdleMarket.VIP.Calls
{
    public class CallCalculateVIPGems : CallBase
    {
        public class Factory : CallCreator<CallCalculateVIPGems>
        {
        }

        [Inject] public CoreServerSettings serverSettings;
        public int prizeGems;
        
        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/DroneKill";
        }
    }
}

#region using

using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

#endregion

namespace Zaltanix.IdleMarket.VIP.Calls
{
    /// <summary>
    /// Server call to add gems after a VIP reward is claimed
    /// </summary>
    public class CallVIPGemsClaim : CallBase
    {
        /// <summary>
        /// Factory binding for this call, so it can be created with injection.
        /// </summary>
        public class Factory : CallCreator<CallVIPGemsClaim>
        {
        }

        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        [Inject]
        public void OnInject()
        {
            // Sends only the session. The server decides the gem amount and does not take it from
            // the client.
            AddParameter("session", serverSettings.session);
            command = "/User/DroneClaim";
        }
    }
}

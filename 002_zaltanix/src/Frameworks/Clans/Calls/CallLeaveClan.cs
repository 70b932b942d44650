/*
 * Request for leaving a clan, carrying the clan id as its only parameter. The command is set by
 * the inject method, and the local player's model and dynamic data are injected under the
 * "localplayer" id.
 */
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallLeaveClan : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        [Inject(Id = "localplayer")]
        public UserModel player;

        public string ClanId
        {
            set => AddParameter("clanId", value);
        }

        [Inject]
        public void OnInject()
        {
            command = "Clan/LeaveClan";
        }
        
        public class Factory : Factory<CallLeaveClan>
        {
        }
    }
}

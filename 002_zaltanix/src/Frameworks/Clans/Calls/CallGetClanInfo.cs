/*
 * Request for one clan's details. Setting ClanId records it as the "clanId" parameter, and the
 * inject method fixes the command path once Zenject has injected the fields.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallGetClanInfo : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        public string ClanId
        {
            set => AddParameter("clanId", value);
        }

        [Inject]
        public void OnInject()
        {
            command = "Clan/GetClanInfo";
        }

        public class Factory : Factory<CallGetClanInfo>
        {
        }
    }
}

/*
 * Request that removes a member from a clan. It carries two parameters, "clanId" and "memberId",
 * each added only when its setter runs, and its command path is set once Zenject injects the
 * instance.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallKickPlayerFromClan : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        public string ClanId
        {
            set => AddParameter("clanId", value);
        }

        public string MemberId
        {
            set => AddParameter("memberId", value);
        }

        [Inject]
        public void OnInject()
        {
            command = "Clan/KickPlayer";
        }

        public class Factory : Factory<CallKickPlayerFromClan>
        {
        }
    }
}

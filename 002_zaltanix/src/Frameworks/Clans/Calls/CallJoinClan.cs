/*
 * Request to join the clan named by the ClanId parameter. The command is assigned only in the
 * inject method, so an instance built with new rather than through the nested Factory has no
 * command set.
 */
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallJoinClan : CallSessionBinded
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
            command = "Clan/JoinClan";
        }

        public class Factory : Factory<CallJoinClan>
        {
        }
    }
}

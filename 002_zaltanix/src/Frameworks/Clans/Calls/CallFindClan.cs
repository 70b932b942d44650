/*
 * Request that searches clans by a partial name, sent as "fuzzyName". The command is assigned by
 * the inject method, and clanIds is the array field marked as holding the results.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallFindClan : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        public string FuzzyName
        {
            set => AddParameter("fuzzyName", value);
        }

        public string[] clanIds; // results

        [Inject]
        public void OnInject()
        {
            command = "Clan/FindClan";
        }

        public class Factory : Factory<CallFindClan>
        {
        }
    }
}

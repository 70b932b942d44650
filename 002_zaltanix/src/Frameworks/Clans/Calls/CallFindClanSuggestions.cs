/*
 * Request for suggested clans that sends no parameters of its own, only the command set after
 * injection. clanIds is the field marked for the returned ids.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallFindClanSuggestions : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        public string[] clanIds; // results

        [Inject]
        public void OnInject()
        {
            command = "Clan/FindSuggestions";
        }

        public class Factory : Factory<CallFindClanSuggestions>
        {
        }
    }
}

/*
 * Builds the server request that creates a clan. Each write-only property stores its value through
 * AddParameter under a fixed key, and a Zenject inject method sets the command path once the
 * fields are injected. Instances come from the nested Factory, so injection runs before the caller
 * fills in the parameters.
 */
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallCreateClan : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        [Inject(Id = "localplayer")]
        public UserModel player;

        public string ClanId
        {
            set => AddParameter("clanId", value);
        }

        public string ClanName
        {
            set => AddParameter("name", value);
        }

        public string ClanDescription
        {
            set => AddParameter("description", value);
        }

        public IDictionary<string /*visualElement */, string /*value */> ClanVisuals
        {
            set => AddParameter("visuals", value);
        }

        [Inject]
        public void OnInject()
        {
            command = "Clan/CreateClan";
        }

        public class Factory : Factory<CallCreateClan>
        {
        }
    }
}

/*
 * Request that sends a new clan description and visuals map to the Clan/UpdateClanVisuals command.
 * Each setter adds only its own parameter, so a property left unset adds nothing to the call.
 */
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Calls
{
    public class CallUpdateClanDetails : CallSessionBinded
    {
        [Inject(Id = "localplayer")]
        public IGameDynamicModel dynamicData;

        public string Description
        {
            set => AddParameter("description", value);
        }

        /// <summary>
        /// Takes the concrete Dictionary type, unlike the IDictionary taken by the create request.
        /// </summary>
        public Dictionary<string, string> Visuals
        {
            set => AddParameter("visuals", value);
        }

        [Inject]
        public void OnInject()
        {
            command = "Clan/UpdateClanVisuals";
        }
        
        public class Factory : Factory<CallUpdateClanDetails>
        {
        }
    }
}

/*
 * Builds the server call for the /Save/LoadData command. Its Zenject inject method adds the
 * session from the injected server settings, and assigning dataName adds a data_name parameter.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.IdleMarket.Saves
{
    public class CallLoadData : CallBase
    {
        public class Factory : CallCreator<CallLoadData>
        {
            
        }

        [JsonIgnore] public string dataName { set => AddParameter("data_name", value); }

        [Inject] public CoreServerSettings serverSettings;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Save/LoadData";
        }

        public string body;
    }
}

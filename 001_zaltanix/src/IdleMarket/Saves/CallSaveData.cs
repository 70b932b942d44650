/*
 * Server call that uploads save data to "/Save/SaveData". After injection it adds the session, and
 * callers add time, name and body as request parameters through write-only properties.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.IdleMarket.Saves
{
    public class CallSaveData : CallBase
    {
        #region overrides
        [Inject]
        public CoreServerSettings serverSettings;

        [JsonIgnore]
        public int dataTime
        {
            set
            {
                // Adding an empty string converts the int to its decimal text.
                AddParameter("data_time", value + "");
            }
        }
        [JsonIgnore]
        public string dataName
        {
            set
            {
                AddParameter("data_name", value);
            }
        }
        [JsonIgnore]
        public string body
        {
            set
            {
                AddParameter("body", value);
            }
        }

        [Inject]
        public void OnInject()
        {
           AddParameter("session", serverSettings.session);
            command = "/Save/SaveData";
        }
        #endregion

        public class Factory : CallCreator<CallSaveData> { };

    }
}

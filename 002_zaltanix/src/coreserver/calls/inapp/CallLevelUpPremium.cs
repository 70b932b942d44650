using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Levels a premium research up for premium currency.
    /// </summary>
    public class CallLevelUpPremium : CallSessionBinded
    {
        [JsonIgnore] public string templateId { set => AddParameter("templateId", value); }
        [JsonIgnore] public int time { set => AddParameter("time", value); }

        [Inject]
        public void OnInject()
        {
            command = "/InApp/LevelUpPremium";
        }
    }
}

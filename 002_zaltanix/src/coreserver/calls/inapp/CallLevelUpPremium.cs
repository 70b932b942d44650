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

        /// <summary>The reply's data (the research's new level) and player (the premium resource left).</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.IGameDynamicModel data;
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/InApp/LevelUpPremium";
        }
    }
}

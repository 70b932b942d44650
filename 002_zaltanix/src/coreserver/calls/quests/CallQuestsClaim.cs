/*
 * Requests /Quests/Claim for one quest, given by its group and its id. The setters feed
 * AddParameter, and OnInject, run on Zenject injection, sets the command.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>
    /// Claims a completed quest.
    /// </summary>
    public class CallQuestsClaim : CallSessionBinded
    {
        [JsonIgnore] public string QuestGroup { set => AddParameter("questGroup", value); }
        [JsonIgnore] public string QuestId { set => AddParameter("questId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Quests/Claim";
        }
    }
}

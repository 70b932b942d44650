/*
 * Message bus event that carries the id of a completed quest; the constructor sets the id and
 * nothing changes it afterwards.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Base.Model.Quests.Events
{
    public class EventQuestCompleted: IMessageBusEvent
    {
        private string _idQuestCompleted;
        public string   IdQuestCompleted => _idQuestCompleted;
        public EventQuestCompleted(string questCompletedId)
        {
            _idQuestCompleted = questCompletedId;
        }
    }
}

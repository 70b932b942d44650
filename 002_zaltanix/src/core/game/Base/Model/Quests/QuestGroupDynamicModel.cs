/*
 * Dynamic data for a quest group: its id, template id, date range and quest ids.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroupDynamicModel
    {
        public string id;
        public string template_id;
        public int start_date;
        public int end_date;
        public string[] quests;
    }
}

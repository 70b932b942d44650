/*
 * Pairs a static quest group template (schedule, active quest count, manager settings) with
 * dynamic data. StartTime and EndTime come from the template's configured window, while
 * StartedTime and RefreshTime come from the dynamic data's own dates.
 */
using Zaltanix.Frameworks.MVC;
using System.Collections.Generic;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroup : IModel
    {
        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public QuestGroupStaticModel Template { get; private set; }

        public QuestGroupDynamicModel Data { get; private set; }

        public int StartTime { get => Template.start_date; }
        public int EndTime { get => Template.end_date; }

        public bool ActiveOnRegister { get => Template.active_on_register; }

        public int ActiveQuests { get => Template.active_quests; }

        public string ManagerId { get => Template.manager; }

        public string ManagerParameter { get => Template.manager_parameter; }

        public int StartedTime { get => Data.start_date; }
        public int RefreshTime { get => Data.end_date; }

        public IDictionary<string, Quest> Quests { get; private set; }

        public QuestGroup(QuestGroupStaticModel template, QuestGroupDynamicModel data)
        {
            Template = template;
            Data = data;

            // The dictionary starts empty with capacity data.quests.Length and is not filled here;
            // a null quests array throws.
            Quests = new Dictionary<string, Quest>(data.quests.Length);
        }

        /// <summary>
        /// Zenject factory whose Create takes a template and data and builds the group through the
        /// container, using the constructor above.
        /// </summary>
        public class Factory : Factory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup> { }
    }
}

/*
 * Holds the saved state of the market's active quest: its id, goal context, progress fraction,
 * display text, tracked statistic, start counter, target and money prize. QuestController fills
 * and updates these fields.
 */
using Zaltanix.Core.Game.Base.Model.Quests;

namespace Zaltanix.IdleMarket.Quests
{
    public class CurrentQuestModel
    {
        public const string NO_QUEST = "-1";

        public string currentQuestId = NO_QUEST;
        public Quest.EContext context;
        public double progress;
        public string visualProgress = "";
        public string statistic;
        public double startCounter;
        public double objective;
        public double moneyPrize;

        /// <summary>
        /// Span from the start counter to the objective, floored at 1. For example, startCounter 50
        /// and objective 150 give 100, and equal values give 1.
        /// </summary>
        public double VisualObjective
        {
            get
            {
                double result = objective - startCounter;
                if (result < 1)
                    return 1;

                return (result);
            }
        }
    }
}

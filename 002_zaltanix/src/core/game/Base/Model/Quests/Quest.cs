/*
 * Combines a quest's static template with its dynamic data. Definition values read through to
 * Template, while the id, start time and the completed and claimed flags read and write Data. The
 * constructor copies the goal checks and converts the goal contexts to enums once, so later edits
 * to the template's goal arrays are not seen here. The indexed getters return a neutral value for
 * any out-of-range index instead of throwing.
 */
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.MVC;
using Zenject;
namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class Quest: IModel
    {
        /// <summary>
        /// Setting the id changes the dynamic model object that was passed to the constructor.
        /// </summary>
        public string Id 
        {
            get { return Data.id; }
            set { Data.id = value; }
        }
        public QuestStaticModel Template { get; private set; }
        public QuestDynamicModel Data { get; private set; }

        //Helpers
        public string DefinitionKey => $"{Template.id}_DEFINITION";
        public string[] GoalCheck { get; private set; }
        public EContext[] GoalContext { get; private set; }
        public int StartTime
        {
            get { return Data.start_time; }
            set { Data.start_time = value; }
        }
        public bool IsCompleted
        {
            get { return Data.is_completed; }
            set { Data.is_completed = value; }
        }
        public bool IsClaimed
        {
            get { return Data.is_claimed; }
            set { Data.is_claimed = value;}
        }
        public bool IsCheckedInServer => Template.resolved_at_server;
        public bool IsCheckedInClient => !Template.resolved_at_server;
        /// <summary>
        /// These counts follow reward_resource and goal_check only. Amounts, parameters and values
        /// live in other arrays, and each getter bounds its array by that array's own length, so a
        /// shorter array yields 0 or an empty value.
        /// </summary>
        public int RewardsCount => Template.reward_resource.Length;
        public int ChecksCount => Template.goal_check.Length;
        public string RewardGachaId => Template.reward_gacha;
        public string RewardChestId => Template.reward_chest;
        /// <summary>
        /// False for null, for an empty string or for the literal none; true otherwise.
        /// </summary>
        public bool HasRewardGacha
        {
            get
            {
                if (string.IsNullOrEmpty(Template.reward_gacha))
                    return false;
                return Template.reward_gacha != "none";
            }
        }
        /// <summary>
        /// template and its goal_check and goal_context arrays must be non-null, or construction
        /// throws.
        /// </summary>
        public Quest(QuestStaticModel template, QuestDynamicModel data)
        {
            Template = template;
            Data = data;
            GoalCheck = new string[template.goal_check.Length];
            for (int i = 0; i < template.goal_check.Length; i++)
            {
                GoalCheck[i] = template.goal_check[i];
            }
            GoalContext = new EContext[template.goal_context.Length];
            for (int i = 0; i < template.goal_context.Length; i++)
            {
                // Each string goes through the ToEnum extension with NONE as the default argument.
                GoalContext[i] = template.goal_context[i].ToEnum(EContext.NONE);
            }
        }
        public bool GetIsServerQuest()
        {
            return Template.resolved_at_server;
        }
        /// <summary>
        /// With two rewards, index 2 or -1 returns the string none, the same marker that
        /// HasRewardGacha treats as absent.
        /// </summary>
        public string GetResourceRewardId(int index)
        {
            if (index < 0 || index >= Template.reward_resource.Length)
                return "none";
            return Template.reward_resource[index];
        }
        public int GetResourceRewardAmount(int index)
        {
            if (index < 0 || index >= Template.reward_amount.Length)
                return 0;
            return Template.reward_amount[index];
        }
        /// <summary>
        /// Bounded by the GoalCheck copy made at construction, not by the current template.
        /// </summary>
        public string GetCheckType(int index)
        {
            if (index < 0 || index >= GoalCheck.Length)
                return "none";
            return GoalCheck[index];
        }
        public EContext GetContext(int index)
        {
            if (index < 0 || index >= GoalContext.Length)
                return EContext.NONE;
            return GoalContext[index];
        }
        /// <summary>
        /// An out-of-range index gives string.Empty, unlike the none returned by the id getters.
        /// </summary>
        public string GetParameter(int index)
        {
            if (index < 0 || index >= Template.goal_parameter.Length)
                return string.Empty;
            return Template.goal_parameter[index];
        }
        public int GetTargetValue(int index)
        {
            if (index < 0 || index >= Template.goal_value.Length)
                return 0;
            return Template.goal_value[index];
        }
        public double GetTargetValueDouble(int index)
        {
            if (index < 0 || index >= Template.goal_value_float.Length)
                return 0;
            return Template.goal_value_float[index];
        }
        /// <summary>
        /// Start amounts and progress come from Data, not from the template.
        /// </summary>
        public int GetInitialValue(int index)
        {
            if (index < 0 || index >= Data.goal_start_amount.Length)
                return 0;
            return Data.goal_start_amount[index];
        }
        public float GetProgress(int index)
        {
            if (index < 0 || index >= Data.progress.Length)
                return 0;
            return Data.progress[index];
        }
        public string GetVisualProgress(int index)
        {
            if (index < 0 || index >= Data.visual_progress.Length)
                return "";
            return Data.visual_progress[index];
        }
       
        /// <summary>
        /// Zenject factory whose Create takes the static and dynamic models and returns a Quest.
        /// </summary>
        public class Factory : Factory<QuestStaticModel, QuestDynamicModel, Quest>
        {

        }
        public enum EContext
        {
            NONE, 
            GLOBAL,
            LOCAL,
            QUEST,
            ONGOING,
            DISPOSABLE
        }
    }
}

/*
 * Wraps one building's shared template together with its own mutable state, exposing fields of
 * both as read-only properties and offering level-indexed lookups into the template's per-level
 * arrays. Both models must be assigned through Init before anything is read, since every property
 * reads through them. Each lookup clamps the requested level into its array's bounds, so levels
 * past the last entry reuse the last value and negative levels reuse the first.
 */
using Zenject;
using UnityEngine;

namespace zaltanix.buildings
{
    public class Building
    {
        public BuildingStaticModel Template { get; private set; }
        public BuildingDynamicModel Data { get; private set; }

        public string Id { get { return Data.id; } }
        public string TemplateId { get { return Template.id; } }
        public int Level { get { return Data.level; } }
        public int StoredResources { get { return Data.storedResources; } }
        public int LastProductionTime { get { return Data.lastProductionTime; } }
        public int StartBuildTime { get { return Data.startBuildTime; } }
        /// <summary>
        /// The dynamic model stores these flags as ints, and any nonzero value reads as true.
        /// </summary>
        public bool IsBuilding { get { return Data.bIsBuilding != 0; } }
        public bool IsBoosted { get { return Data.bIsBoosted != 0; } }
        public int BoostStartTime { get { return Data.boostStartTime; } }

        public string Name { get { return Template.name; } }
        public int Width { get { return Template.width; } }
        public int Height { get { return Template.height; } }
        public string Category { get { return Template.category; } }
        public string WorkerRequired { get { return Template.worker_required; } }

        /// <summary>
        /// Levels index the arrays from zero, so a build_duration with 6 entries gives a maximum
        /// level of 5.
        /// </summary>
        public int MaxLevel { get { return Template.build_duration.Length - 1; } }

        public int BoostDuration { get { return Template.boost_duration; } }
        public double BoostFactor { get { return Template.boost_factor; } }


        /// <summary>
        /// Container-created instances start with null Template and Data, and every property and
        /// getter throws until Init has run.
        /// </summary>
        [Inject]
        public Building()
        {


        }

        public Building(BuildingStaticModel template, BuildingDynamicModel data)
        {
            Init(template, data);
        }

        /// <summary>
        /// Virtual so subclasses can extend setup; the two-argument constructor also routes through
        /// it to assign the models.
        /// </summary>
        public virtual void Init(BuildingStaticModel template, BuildingDynamicModel data)
        {
            Template = template;
            Data = data;
        }



        #region Getters

        /// <summary>
        /// Index 0 or 1 picks the first or second build resource; any other index returns "none"
        /// without touching the template.
        /// </summary>
        public string GetBuildResource(int level, int resourceIndex)
        {
            string[] resourceArray;

            switch (resourceIndex)
            {
                case 0: resourceArray = Template.build_resource_1; break;
                case 1: resourceArray = Template.build_resource_2; break;
                default: return "none";
            }

            // Clamping keeps out-of-range levels in bounds: with 4 entries, level 9 reads index 3
            // and level -1 reads index 0.
            int validLevel = Mathf.Clamp(level, 0, resourceArray.Length - 1);
            return resourceArray[validLevel];
        }

        /// <summary>
        /// Mirrors GetBuildResource, so index i here is the amount of the resource named there;
        /// unknown indexes cost 0.
        /// </summary>
        public int GetBuildCost(int level, int resourceIndex)
        {
            double[] costArray;

            switch (resourceIndex)
            {
                case 0: costArray = Template.build_cost_1; break;
                case 1: costArray = Template.build_cost_2; break;
                default: return 0;
            }

            int validLevel = Mathf.Clamp(level, 0, costArray.Length - 1);
            // The cast truncates toward zero, so a stored 12.9 returns 12; the other double-backed
            // getters truncate the same way.
            return (int)costArray[validLevel];
        }

        public int GetBuildDuration(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.build_duration.Length - 1);
            return (int)Template.build_duration[validLevel];
        }

        public int GetExperienceReward(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.experience_reward.Length - 1);
            return Template.experience_reward[validLevel];
        }

        public int GetMainBuildingRequirement(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.main_building_requeriment.Length - 1);
            return Template.main_building_requeriment[validLevel];
        }

        /// <summary>
        /// Indexed by the main building's level, not by this building's own level.
        /// </summary>
        public int GetMaxPerMainBuildingLevel(int mainBuildingLevel)
        {
            int validLevel = Mathf.Clamp(mainBuildingLevel, 0, Template.max_per_main_building_level.Length - 1);
            return Template.max_per_main_building_level[validLevel];
        }

        public string GetResourceProduced(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.resource_produced.Length - 1);
            return Template.resource_produced[validLevel];
        }

        public int GetResourceProduction(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.resource_production.Length - 1);
            return (int)Template.resource_production[validLevel];
        }

        public int GetResourceStorage(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.resource_storage.Length - 1);
            return (int)Template.resource_storage[validLevel];
        }

        public int GetBoostCost(int level)
        {
            int validLevel = Mathf.Clamp(level, 0, Template.boost_cost.Length - 1);
            return Template.boost_cost[validLevel];
        }

        #endregion
    }
}

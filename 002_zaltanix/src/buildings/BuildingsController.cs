using System;
using zaltanix.buildings.records;
using zaltanix.resources;

namespace zaltanix.buildings
{
    /// <summary>
    /// The building rules, run on the templates and building data held here at the absolute time
    /// last given to UpdateTime. A building under construction keeps its old level (-1 while it is
    /// first built) until the build finishes, and produces nothing meanwhile. Every operation
    /// leaves a new lastOperation with its error code, the resources it charged or refunded, and
    /// the XP a finished level grants.
    /// </summary>
    public class BuildingsController
    {
        public const int ERROR_NONE = 200;
        public const int ERROR_INVALID_TEMPLATE = 201;
        public const int ERROR_INVALID_ID = 202;
        public const int ERROR_USED_ID = 203;
        public const int ERROR_NOT_ENOUGH_RESOURCES = 204;
        public const int ERROR_INVALID_STATE = 205;
        public const int ERROR_NOT_FINISHED = 206;
        public const int ERROR_MAX_LEVEL = 207;
        public const int ERROR_INVALID_LEVEL = 208;

        public haxe.ds.StringMap<object> buildings_templates = new haxe.ds.StringMap<object>();
        public haxe.ds.StringMap<object> buildings_data = new haxe.ds.StringMap<object>();

        /// <summary>
        /// Template id, and building id, of the one main building; null when the game has none.
        /// </summary>
        public string main_building_id;

        public int time;
        public BuildingOperationRecord lastOperation = new BuildingOperationRecord();
        public ResourcesWarehouse resources = new ResourcesWarehouse();

        /// <summary>
        /// Adds the player's buildings; templates must be loaded first.
        /// </summary>
        public void SetData(haxe.root.Array data)
        {
            for (int i = 0; i < data.length; i++)
            {
                BuildingDynamicModel building = (BuildingDynamicModel)data[i];
                buildings_data.@set(building.id, building);
            }
        }

        /// <summary>
        /// Drops the buildings and the templates; resources stay.
        /// </summary>
        public void Clear()
        {
            buildings_templates = new haxe.ds.StringMap<object>();
            buildings_data = new haxe.ds.StringMap<object>();
        }

        public BuildingStaticModel GetTemplate(string id)
        {
            return (BuildingStaticModel)buildings_templates.@get(id);
        }

        public BuildingDynamicModel GetData(string id)
        {
            return (BuildingDynamicModel)buildings_data.@get(id);
        }

        public void UpdateTime(double time)
        {
            this.time = (int)time;
        }

        /// <summary>
        /// spendResources false makes an operation free; null or true charges it.
        /// </summary>
        public bool Create(string id, string templateId, object spendResources)
        {
            return Create(id, templateId, spendResources, false);
        }

        public bool CreateInstantly(string id, string templateId, object spendResources)
        {
            return Create(id, templateId, spendResources, true);
        }

        /// <summary>
        /// level is the level to reach, one above the current one.
        /// </summary>
        public bool Build(string id, int level, object spendResources)
        {
            return Upgrade(id, level, spendResources, false);
        }

        public bool BuildInstantly(string id, int level, object spendResources)
        {
            return Upgrade(id, level, spendResources, true);
        }

        /// <summary>
        /// Allowed once the build time has passed; production counts from the moment it ended.
        /// </summary>
        public bool FinishBuild(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null || data.bIsBuilding == 0)
            {
                return Fail(data == null ? ERROR_INVALID_ID : ERROR_INVALID_STATE);
            }
            BuildingStaticModel template = GetTemplate(data.templateId);
            int end = data.startBuildTime + (int)At(template.build_duration, data.level + 1);
            if (time < end)
            {
                return Fail(ERROR_NOT_FINISHED);
            }
            Complete(data, template, data.level + 1, end);
            return true;
        }

        /// <summary>
        /// Finishes now, paying the remaining time in premium.
        /// </summary>
        public bool FinishBuildInstantly(string id, object spendResources)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null || data.bIsBuilding == 0)
            {
                return Fail(data == null ? ERROR_INVALID_ID : ERROR_INVALID_STATE);
            }
            if (!false.Equals(spendResources))
            {
                int premium = CalculateFinishPremiumCost(id, data.level + 1);
                if (premium > resources.GetPremium())
                {
                    return Fail(ERROR_NOT_ENOUGH_RESOURCES);
                }
                Spend(resources.GetPremiumId(), premium);
            }
            Complete(data, GetTemplate(data.templateId), data.level + 1, time);
            return true;
        }

        /// <summary>
        /// Stops a build and refunds its regular costs into lastOperation. A building that was
        /// being created is removed; an upgrade goes back to producing at its old level.
        /// </summary>
        public bool CancelBuild(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null || data.bIsBuilding == 0)
            {
                return Fail(data == null ? ERROR_INVALID_ID : ERROR_INVALID_STATE);
            }
            BuildingStaticModel template = GetTemplate(data.templateId);
            int level = data.level + 1;
            Spend(At(template.build_resource_1, level), -(int)At(template.build_cost_1, level));
            Spend(At(template.build_resource_2, level), -(int)At(template.build_cost_2, level));
            if (data.level < 0)
            {
                buildings_data.remove(id);
            }
            else
            {
                data.bIsBuilding = 0;
                data.lastProductionTime = time;
            }
            return true;
        }

        /// <summary>
        /// Adds rate x elapsed / 3600 to the building's store, up to its storage. Seconds left
        /// over from a partial unit stay for the next call.
        /// </summary>
        public int ProduceResources(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null)
            {
                Fail(ERROR_INVALID_ID);
                return 0;
            }
            return Produce(data, false);
        }

        /// <summary>
        /// Like ProduceResources, but the store is also capped so that it and the warehouse stock
        /// together stay within the resource's capacity.
        /// </summary>
        public int ProduceCombinedResources(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null)
            {
                Fail(ERROR_INVALID_ID);
                return 0;
            }
            return Produce(data, true);
        }

        /// <summary>
        /// Moves the building's store into the warehouse; returns the amount moved.
        /// </summary>
        public int CollectResources(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null)
            {
                Fail(ERROR_INVALID_ID);
                return 0;
            }
            int amount = data.storedResources;
            data.storedResources = 0;
            Spend(At(GetTemplate(data.templateId).resource_produced, data.level), -amount);
            return amount;
        }

        /// <summary>
        /// Takes up to amount from the building's store; returns what was taken.
        /// </summary>
        public int RemoveResources(string id, int amount)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null)
            {
                return 0;
            }
            int removed = Math.Max(0, Math.Min(amount, data.storedResources));
            data.storedResources -= removed;
            return removed;
        }

        /// <summary>
        /// Multiplies production by the template's boost_factor for boost_duration seconds, for
        /// the level's boost_cost in premium.
        /// </summary>
        public bool BoostProduction(string id)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null || data.bIsBuilding != 0 || data.bIsBoosted != 0 || data.level < 0)
            {
                return Fail(data == null ? ERROR_INVALID_ID : ERROR_INVALID_STATE);
            }
            BuildingStaticModel template = GetTemplate(data.templateId);
            int cost = At(template.boost_cost, data.level);
            if (cost > resources.GetPremium())
            {
                return Fail(ERROR_NOT_ENOUGH_RESOURCES);
            }
            Spend(resources.GetPremiumId(), cost);
            Produce(data, !template.produce_when_full);
            data.bIsBoosted = 1;
            data.boostStartTime = time;
            return true;
        }

        /// <summary>
        /// Ends a boost whose time is over, banking its production first; true when it ended.
        /// </summary>
        public bool UpdateBoostState(string id)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null || data.bIsBoosted == 0 || CalculateRemainingBoostTime(id) > 0)
            {
                return false;
            }
            Produce(data, !GetTemplate(data.templateId).produce_when_full);
            data.bIsBoosted = 0;
            return true;
        }

        public bool CheckBuildCompletion(string id)
        {
            BuildingDynamicModel data = GetData(id);
            return data != null && data.bIsBuilding != 0 && CalculateBuildRemainingTime(id, data.level + 1) == 0;
        }

        /// <summary>
        /// Seconds left of the build under way; for a building not under construction, the full
        /// build time of the given level.
        /// </summary>
        public int CalculateBuildRemainingTime(string id, int level)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null)
            {
                return 0;
            }
            BuildingStaticModel template = GetTemplate(data.templateId);
            if (data.bIsBuilding == 0)
            {
                return (int)At(template.build_duration, level);
            }
            return Math.Max(0, data.startBuildTime + (int)At(template.build_duration, data.level + 1) - time);
        }

        public int CalculateRemainingBoostTime(string id)
        {
            BuildingDynamicModel data = GetData(id);
            if (data == null || data.bIsBoosted == 0)
            {
                return 0;
            }
            return Math.Max(0, data.boostStartTime + GetTemplate(data.templateId).boost_duration - time);
        }

        /// <summary>
        /// Storage of the finished levels of the buildings that produce the resource.
        /// </summary>
        public int CalculateMaxCapacity(string resource)
        {
            int capacity = 0;
            haxe.ds._StringMap.StringMapValueIterator<object> iterator = new haxe.ds._StringMap.StringMapValueIterator<object>(buildings_data);
            while (iterator.hasNext())
            {
                BuildingDynamicModel data = (BuildingDynamicModel)iterator.next();
                BuildingStaticModel template = GetTemplate(data.templateId);
                if (data.level >= 0 && template != null && At(template.resource_produced, data.level) == resource)
                {
                    capacity += (int)At(template.resource_storage, data.level);
                }
            }
            return capacity;
        }

        /// <summary>
        /// Premium price of CalculateBuildRemainingTime.
        /// </summary>
        public int CalculateFinishPremiumCost(string id, int level)
        {
            return resources.CalculateConversionToPremium("time", CalculateBuildRemainingTime(id, level));
        }

        private bool Create(string id, string templateId, object spendResources, bool instant)
        {
            BuildingDynamicModel data = Start(id);
            lastOperation.buildingTemplateId = templateId;
            BuildingStaticModel template = GetTemplate(templateId);
            if (template == null || data != null)
            {
                return Fail(template == null ? ERROR_INVALID_TEMPLATE : ERROR_USED_ID);
            }
            if (template.build_duration.Length == 0)
            {
                return Fail(ERROR_MAX_LEVEL);
            }
            if (!Charge(template, 0, instant, spendResources))
            {
                return false;
            }
            data = new BuildingDynamicModel();
            data.id = id;
            data.templateId = templateId;
            data.level = -1;
            data.bIsBuilding = 1;
            data.startBuildTime = time;
            data.lastProductionTime = time;
            buildings_data.@set(id, data);
            if (instant)
            {
                Complete(data, template, 0, time);
            }
            return true;
        }

        private bool Upgrade(string id, int level, object spendResources, bool instant)
        {
            BuildingDynamicModel data = Start(id);
            if (data == null || data.bIsBuilding != 0)
            {
                return Fail(data == null ? ERROR_INVALID_ID : ERROR_INVALID_STATE);
            }
            BuildingStaticModel template = GetTemplate(data.templateId);
            if (level >= template.build_duration.Length)
            {
                return Fail(ERROR_MAX_LEVEL);
            }
            if (level != data.level + 1)
            {
                return Fail(ERROR_INVALID_LEVEL);
            }
            if (!Charge(template, level, instant, spendResources))
            {
                return false;
            }
            // What the old level made up to now is banked before the level changes.
            Produce(data, !template.produce_when_full);
            if (instant)
            {
                Complete(data, template, level, time);
            }
            else
            {
                data.bIsBuilding = 1;
                data.startBuildTime = time;
            }
            return true;
        }

        /// <summary>
        /// Charges the two build costs of a level. An instant operation also pays the build time
        /// in premium, and any missing regular amount converted to premium.
        /// </summary>
        private bool Charge(BuildingStaticModel template, int level, bool instant, object spendResources)
        {
            if (false.Equals(spendResources))
            {
                return true;
            }
            string[] names = { At(template.build_resource_1, level), At(template.build_resource_2, level) };
            int[] costs = { (int)At(template.build_cost_1, level), (int)At(template.build_cost_2, level) };
            int premium = instant ? resources.CalculateConversionToPremium("time", (int)At(template.build_duration, level)) : 0;
            for (int i = 0; i < costs.Length; i++)
            {
                int missing = costs[i] - resources.Get(names[i]);
                if (missing > 0)
                {
                    if (!instant)
                    {
                        return Fail(ERROR_NOT_ENOUGH_RESOURCES);
                    }
                    costs[i] -= missing;
                    premium += resources.CalculateConversionToPremium(names[i], missing);
                }
            }
            if (premium > resources.GetPremium())
            {
                return Fail(ERROR_NOT_ENOUGH_RESOURCES);
            }
            Spend(names[0], costs[0]);
            Spend(names[1], costs[1]);
            Spend(resources.GetPremiumId(), premium);
            return true;
        }

        private void Complete(BuildingDynamicModel data, BuildingStaticModel template, int level, int finishTime)
        {
            data.level = level;
            data.bIsBuilding = 0;
            data.lastProductionTime = finishTime;
            lastOperation.xp = At(template.experience_reward, level);
        }

        private int Produce(BuildingDynamicModel data, bool combined)
        {
            BuildingStaticModel template = GetTemplate(data.templateId);
            int from = data.lastProductionTime;
            if (data.bIsBuilding != 0 || data.level < 0 || time <= from)
            {
                return 0;
            }
            double rate = At(template.resource_production, data.level);
            int cap = (int)At(template.resource_storage, data.level);
            if (combined)
            {
                string resource = At(template.resource_produced, data.level);
                cap = Math.Min(cap, Math.Max(0, CalculateMaxCapacity(resource) - resources.Get(resource)));
            }
            double seconds = time - from;
            int boosted = 0;
            if (data.bIsBoosted != 0)
            {
                boosted = Math.Max(0, Math.Min(time, data.boostStartTime + template.boost_duration) - Math.Max(from, data.boostStartTime));
                seconds += boosted * (template.boost_factor - 1);
            }
            int produced = (int)Math.Floor(rate * seconds / 3600);
            int room = Math.Max(0, cap - data.storedResources);
            if (produced >= room || boosted > 0 || rate <= 0)
            {
                produced = Math.Min(produced, room);
                data.lastProductionTime = time;
            }
            else
            {
                data.lastProductionTime = from + (int)Math.Ceiling(produced * 3600 / rate);
            }
            data.storedResources += produced;
            return produced;
        }

        /// <summary>
        /// Takes an amount from the warehouse (a negative one gives it back) and records it.
        /// </summary>
        private void Spend(string resource, int amount)
        {
            if (amount == 0)
            {
                return;
            }
            resources.Set(resource, resources.Get(resource) - amount);
            lastOperation.resources.push(resource);
            lastOperation.amounts.push(Math.Abs(amount));
        }

        private BuildingDynamicModel Start(string id)
        {
            BuildingDynamicModel data = GetData(id);
            lastOperation = new BuildingOperationRecord();
            lastOperation.errorCode = ERROR_NONE;
            lastOperation.buildingDataId = id;
            lastOperation.buildingTemplateId = data == null ? null : data.templateId;
            return data;
        }

        private bool Fail(int errorCode)
        {
            lastOperation.errorCode = errorCode;
            return false;
        }

        /// <summary>
        /// A template array entry, or the default when the array is missing or too short.
        /// </summary>
        private static T At<T>(T[] values, int index)
        {
            return values != null && index >= 0 && index < values.Length ? values[index] : default(T);
        }
    }
}

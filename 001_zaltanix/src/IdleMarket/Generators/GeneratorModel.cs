using System;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Saves;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// One zone of a market: its static data joined with the saved fields (level, employees,
    /// research) and the market's multipliers (evolution, premium research, video power-up).
    /// Production is money per sale for shops, customers per minute for checkouts and cars per
    /// minute for the parking.
    /// </summary>
    public class GeneratorModel
    {
        /// <summary>Production multiplier while the video power-up runs.</summary>
        public const double VIDEO_MULTIPLIER = 2;

        public string id;
        public string templateId;
        public string controller;
        public bool isShop;
        public bool isCheckout;
        public int bitId;

        public int level;
        public int employeesBought;
        public int employeesGifted = 1;
        public int maxPeopleInQueue = 4;
        public int researchLevel;
        public double speedMultiplier = 1;
        public double costMultiplier = 1;
        public double productionMultiplier = 1;

        public List<EmployeeModel> shopEmployees = new List<EmployeeModel>();
        public List<PeopleController> queueCheckout = new List<PeopleController>();
        /// <summary>The parking's time since its last car.</summary>
        public double _elapsedTime;
        /// <summary>Time left of a booster on this zone.</summary>
        public float boostTimeLeft;
        /// <summary>True while the market's video power-up runs (GameplaySystem keeps it).</summary>
        public bool videoActive;

        public GeneratorStaticModel StaticModel { get; private set; }

        private readonly MarketModel _market;
        private readonly PremiumResearchRuntimeModel _research;

        public GeneratorModel(GeneratorStaticModel staticModel, MarketModel market, PremiumResearchRuntimeModel research)
        {
            StaticModel = staticModel;
            _market = market;
            _research = research ?? new PremiumResearchRuntimeModel();
            id = staticModel.id;
            templateId = staticModel.id;
            controller = staticModel.controller;
            isShop = staticModel.isShop;
            isCheckout = staticModel.isCheckout;
            bitId = staticModel.bitId;
            maxPeopleInQueue = staticModel.maxQueue;
            level = staticModel.startLevel;
            RefreshEmployees();
        }

        /// <summary>A zone from the save, on its static data.</summary>
        public GeneratorModel(GeneratorStaticModel staticModel, GeneratorSaveModel save, MarketModel market, PremiumResearchRuntimeModel research)
            : this(staticModel, market, research)
        {
            id = save.id;
            level = save.level;
            employeesBought = save.employeesBought;
            employeesGifted = save.employeesGifted;
            maxPeopleInQueue = save.maxPeopleInQueue;
            researchLevel = save.researchLevel;
            speedMultiplier = save.speedMultiplier;
            costMultiplier = save.costMultiplier;
            productionMultiplier = save.productionMultiplier;
            RefreshEmployees();
            for (int i = 0; save.employeesTimeLeft != null && i < save.employeesTimeLeft.Length && i < shopEmployees.Count; i++)
            {
                shopEmployees[i].timeToEndProduction = save.employeesTimeLeft[i];
            }
        }

        public GeneratorSaveModel ToSaveModel()
        {
            var save = new GeneratorSaveModel
            {
                id = id,
                templateId = templateId,
                level = level,
                productIndex = ProductIndex,
                employeesBought = employeesBought,
                employeesGifted = employeesGifted,
                maxPeopleInQueue = maxPeopleInQueue,
                researchLevel = researchLevel,
                speedMultiplier = speedMultiplier,
                costMultiplier = costMultiplier,
                productionMultiplier = productionMultiplier,
                employeesTimeLeft = new float[shopEmployees.Count],
            };
            for (int i = 0; i < shopEmployees.Count; i++)
            {
                save.employeesTimeLeft[i] = shopEmployees[i].timeToEndProduction;
            }
            return save;
        }

        /// <summary>One employee model per employee the zone has.</summary>
        public void RefreshEmployees()
        {
            while (shopEmployees.Count < TotalEmployees)
            {
                shopEmployees.Add(new EmployeeModel(shopEmployees.Count));
            }
        }

        public bool IsBuilt => level > 0;
        public bool IsBoosted => boostTimeLeft > 0;
        public int TotalEmployees => employeesGifted + employeesBought;
        public int MaxQueue => maxPeopleInQueue;
        public int MaxLevel => StaticModel.maxLevel;
        public bool CanLevelUp => level < MaxLevel;
        public float LevelProgress => MaxLevel <= 0 ? 1f : (float)level / MaxLevel;

        /// <summary>Seconds per customer, shortened by the zone's speed and the shop-speed research
        /// (a research value below 1 makes it faster).</summary>
        public double TimeToProduce => StaticModel.timeToProduce / speedMultiplier * _research.GetSpeedMultiplier(id);

        /// <summary>Price of going from level to level + 1.</summary>
        public double GetLevelUpPriceForLevel(int fromLevel)
        {
            double price = fromLevel <= 0
                ? StaticModel.buildCost
                : StaticModel.baseCost * Math.Pow(StaticModel.costGrowth, fromLevel - 1);
            return price * costMultiplier * _market.costMultiplier * CostResearchMultiplier;
        }

        public double GetLevelUpPrice() => GetLevelUpPriceForLevel(level);

        public double BuildCost => GetLevelUpPriceForLevel(0);

        private double CostResearchMultiplier => isCheckout ? _research.cashierCostMultiplier : _research.GetCostMultiplier(id);

        /// <summary>Price of the next employee; past the list the last price holds.</summary>
        public double GetCostNextEmployee()
        {
            double[] costs = StaticModel.employeeCosts;
            if (costs.Length == 0)
            {
                return 0;
            }
            return costs[Math.Min(employeesBought, costs.Length - 1)] * _research.salaryReduction;
        }

        /// <summary>Index of the product sold at the given level: the last product whose first level
        /// is not above it.</summary>
        public int FindIndexForLevel(int forLevel)
        {
            int index = 0;
            int[] levels = StaticModel.productLevels;
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i] <= forLevel)
                {
                    index = i;
                }
            }
            return index;
        }

        public int ProductIndex => FindIndexForLevel(level);

        public double GetCurrentProductionWithNoVideo()
        {
            if (!IsBuilt)
            {
                return 0;
            }
            double production = StaticModel.baseProduction * Math.Pow(StaticModel.productionGrowth, level - 1) * productionMultiplier;
            if (isShop)
            {
                production *= _market.evolutionMultiplier * _research.evolutionMultiplier * (1 + CurrentResearchLevelBonus);
            }
            else if (isCheckout)
            {
                production *= _research.cashierSpeedMutliplier;
            }
            return production;
        }

        /// <summary>Shops sell for more while the video power-up runs.</summary>
        public double GetCurrentProductionWithVideo()
        {
            return GetCurrentProductionWithNoVideo() * (isShop ? VIDEO_MULTIPLIER : 1);
        }

        public double GetCurrentProduction()
        {
            return videoActive ? GetCurrentProductionWithVideo() : GetCurrentProductionWithNoVideo();
        }

        /// <summary>Money a minute: every employee sells once per TimeToProduce.</summary>
        public double TotalProductionPerMinute => IsBuilt && TimeToProduce > 0 ? GetCurrentProduction() * TotalEmployees * 60 / TimeToProduce : 0;

        public int MaxResearchLevel => StaticModel.researchCosts.Length;
        public bool CanLevelUpResearch => IsBuilt && researchLevel < MaxResearchLevel;
        public double NextLevelResearchCost => researchLevel < MaxResearchLevel ? StaticModel.researchCosts[researchLevel] : 0;
        public double CurrentResearchLevelBonus => researchLevel * StaticModel.researchBonus;
        public float ResearchLevelsProgress => MaxResearchLevel == 0 ? 1f : (float)researchLevel / MaxResearchLevel;
        public string ResearchNameKey => StaticModel.researchNameKey;
        public string ResearchDescriptionKey => StaticModel.researchDescriptionKey;
        public string ResearchIconName => StaticModel.researchIconName;
        public string ResearchBonusIconName => StaticModel.researchBonusIconName;
        public string ResearchMissingBuildingKey => StaticModel.researchMissingBuildingKey;
    }
}

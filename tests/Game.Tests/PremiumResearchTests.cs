/*
 * Checks each premium-research applicator on its own, without a running game. Apply builds a fresh
 * runtime model and injects it through a new Zenject container. It then applies one research of
 * the given type, level and per-level bonus, tied to the BAKERY shop. The model comes back for the
 * test to read. Each expected value is worked out from level and bonus.
 */
using Xunit;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.PremiumResearch.Applicators;
using Zenject;
using T = Zaltanix.IdleMarket.PremiumResearch.PremiumResearchStaticModel.eResearchType;

namespace Game.Tests
{
    /// <summary>
    /// The applicator rules: each research type changes its runtime value by level times bonus
    /// (adding for speeds and bonuses, subtracting for costs).
    /// </summary>
    public class PremiumResearchTests
    {
        /// <summary>
        /// A new model and container per call mean no applicator's result carries into another
        /// assertion.
        /// </summary>
        private static PremiumResearchRuntimeModel Apply(ApplicatorBase applicator, T type, int level, float bonus)
        {
            var model = new PremiumResearchRuntimeModel();
            var container = new DiContainer();
            container.BindInstance(model);
            // MarketSystem resolves to null, so an applicator that injects it can be built without
            // a market.
            container.Bind<Zaltanix.IdleMarket.Market.MarketSystem>().FromMethod(ctx => null);
            container.Inject(applicator);
            // The dynamic and static models share the id "r" so they describe the same research;
            // the BAKERY shop is what the shop-specific checks rely on.
            applicator.Apply(new PremiumResearchDynamicModel { templateId = "r", level = level },
                new PremiumResearchStaticModel { id = "r", type = type, shop = "BAKERY", bonus_per_level = bonus });
            return model;
        }

        [Fact]
        public void EachResearchChangesItsValueByLevelTimesBonus()
        {
            // 1 − 2 × 0.1 gives 0.8 for the cost, while the speed adds to 1.2; precision 4 absorbs
            // float rounding.
            Assert.Equal(0.8f, Apply(new ApplicatorCashierCost(), T.CASHIER_COST_MULT, 2, 0.1f).cashierCostMultiplier, 4);
            Assert.Equal(1.2, Apply(new ApplicatorCashierSpeed(), T.CASHIER_SPEED_MULT, 2, 0.1f).cashierSpeedMutliplier, 4);
            Assert.Equal(1.3f, Apply(new ApplicatorClientsSpeed(), T.CLIENTS_SPEED, 3, 0.1f).peopleSpeedMultiplier, 4);
            Assert.Equal(1.5f, Apply(new ApplicatorEvolutionMult(), T.EVOLUTION_MULT, 1, 0.5f).evolutionMultiplier, 4);
            // The family value starts from zero: 3 × 0.1 = 0.3.
            Assert.Equal(0.3f, Apply(new ApplicatorFamilyMult(), T.FAMILY_MULT, 3, 0.1f).probailityTwoPeopleInside, 4);
            Assert.Equal(1.4f, Apply(new ApplicatorRewardVIP(), T.VIP_REWARD_BONUS_MULT, 4, 0.1f).rewardVipMultiplier, 4);
            // The salary reduction is the bare product, 5 × 0.1 = 0.5.
            Assert.Equal(0.5f, Apply(new ApplicatorSalaryCost(), T.SALARY_COST_MULT, 5, 0.1f).salaryReduction, 4);
            // Only BAKERY gets 1 − 3 × 0.1 = 0.7; another shop such as FRUITS stays at 1.0.
            Assert.Equal(0.7, Apply(new ApplicatorShopCost(), T.SHOP_COST_MULT, 3, 0.1f).GetCostMultiplier("BAKERY"), 4);
            Assert.Equal(1.0, Apply(new ApplicatorShopCost(), T.SHOP_COST_MULT, 3, 0.1f).GetCostMultiplier("FRUITS"), 4);
            // 5 × 0.5 = 2.5 is expected as 2.
            Assert.Equal(2, Apply(new ApplicatorVideoPowerUp(), T.MAX_VIDEO_POWER_UP, 5, 0.5f).maxVideoPowerUp);
            // These two types set a flag whatever the bonus, so a bonus of 0 still turns them on.
            Assert.True(Apply(new ApplicatorGeneralManager(), T.GENERAL_MANAGER, 1, 0f).generalManagerAvaiable);
            Assert.True(Apply(new ApplicatorQualitySeal(), T.QUALITY_SEAL, 1, 0f).qualitySeal);
            // The shop speed is expected at 1 − 5 × 0.1 = 0.5 for BAKERY.
            Assert.Equal(0.5, Apply(new ApplicatorShopSpeed(), T.SHOP_SPEED_MULT, 5, 0.1f).GetSpeedMultiplier("BAKERY"), 4);
        }

        [Fact]
        public void AShopSpeedBonusThatWouldReachZeroIsRefused()
        {
            // 10 × 0.1 would bring 1 − 1.0 to zero, so the multiplier keeps its default of exactly
            // 1.0.
            Assert.Equal(1.0, Apply(new ApplicatorShopSpeed(), T.SHOP_SPEED_MULT, 10, 0.1f).GetSpeedMultiplier("BAKERY"));
        }
    }
}

/*
 * Turns each stored premium research into its effect. Initialize builds one applicator per
 * research type and has the container inject each one. RefreshResearch finds a research's level
 * and static template and passes both to the applicator for its type, which writes the shared
 * runtime model. RefreshAll repeats this for every stored research; because the applicators assign
 * values rather than add to them, running it again gives the same results.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch.Applicators;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchController
    {
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _gameDynamicModel;
        [Inject] private MarketGameStaticModel _gameStaticModel;
        [Inject] private DiContainer _container;

        /// <summary>
        /// Keyed by research type; a type without an entry is logged in RefreshResearch and has no
        /// effect.
        /// </summary>
        private Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase> _researhApplicator;

        public void Initialize()
        {
            _researhApplicator = new Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase>()
            {
                {PremiumResearchStaticModel.eResearchType.FAMILY_MULT, new ApplicatorFamilyMult()},
                {PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED, new ApplicatorClientsSpeed()},
                {PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT, new ApplicatorShopSpeed()},
                {PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT, new ApplicatorCashierSpeed()},
                {PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT, new ApplicatorSalaryCost()},
                {PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT, new ApplicatorCashierCost()},
                {PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT, new ApplicatorEvolutionMult()},
                {PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP, new ApplicatorVideoPowerUp()},
                {PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT, new ApplicatorShopCost()},
                {PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT, new ApplicatorRewardVIP()},
                {PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER, new ApplicatorGeneralManager()},
                {PremiumResearchStaticModel.eResearchType.QUALITY_SEAL, new ApplicatorQualitySeal()},
                {PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT, new ApplicatorMoneyVanMult()},
            };

            // The applicators are created with new, so their [Inject] fields, such as the shared
            // runtime model, stay empty until the container fills them here. Initialize must run
            // before any refresh, because the dictionary is null until then.
            foreach (var applicator in _researhApplicator.Values)
            {
                _container.Inject(applicator);
            }
        }
        
        public void RefreshAll()
        {
            foreach (var dynamicResearch in _gameDynamicModel.premiumResearches.Values)
            {
                // Each entry's templateId serves as the lookup key in RefreshResearch.
                RefreshResearch(dynamicResearch.templateId);
            }
        }

        public void RefreshResearch(string dynamicId)
        {
            // Three failures are logged and skipped without throwing: an id that is not stored, a
            // missing static template, or no applicator for its type.
            if (_gameDynamicModel.premiumResearches.ContainsKey(dynamicId))
            {
                var dynamicModel = _gameDynamicModel.premiumResearches[dynamicId];
                var staticModel = _gameStaticModel.GetResearch(dynamicModel.templateId);

                if (staticModel != null && _researhApplicator.TryGetValue(staticModel.type, out var applicator))
                {
                    applicator.Apply(dynamicModel, staticModel);
                }
                else if (staticModel == null)
                {
                    Debug.LogError("Research static is null for ID " + dynamicId);
                }
                else
                {
                    Debug.LogError("Applicator not found for dynamic research " + dynamicId + " with type " +
                                   staticModel.type);
                }
            }
            else
            {
                Debug.LogError("Research with id " + dynamicId + " not found in dynamic data");
            }
        }
    }
}

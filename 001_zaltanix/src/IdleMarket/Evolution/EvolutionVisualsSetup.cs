/*
 * Holds one evolution's visual settings, set in the Inspector: a prefab name prefix and the visual
 * sets for VIP cars, money vans, premium vans, bus booster and regular cars.
 */
using Zaltanix.IdleMarket.Boosters.Bus;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.VIP;
using UnityEngine;

namespace Zaltanix.IdleMarket.Evolution
{
    public class EvolutionVisualsSetup : MonoBehaviour
    {
        [Header("Environment")]
        public string PrefabPrefix;

        [Header("VIP & Vans")]
        public CarVIPView.Visuals VIPVisuals;
        public MoneyVanView.Visuals MoneyVanVisuals;
        public MoneyVanView.Visuals MoneyVanPremiumVisuals;
        public BusBoosterView.Visuals BusVisuals;

        [Header("Cars")]
        public CarSystem.Visuals CarVisuals;
    }
}

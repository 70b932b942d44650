/*
 * A PlayMaker action that spawns a money van already parked in its slot and writes the van's
 * visual object to the VanReferenceOutput FSM variable.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    public class SpawnMoneyVanParked : MarketAction
    {
        [Inject] private IAnalyticsProvider _analytics;
        public FsmGameObject VanReferenceOutput;
        
        public override void OnEnter()
        {
            MoneyVanView moneyVan = GameplaySystem.MoneyVanSystem.SpawnVan();
            
            // A failed spawn is reported as a critical analytics error and leaves the output
            // unset; Finish runs in both cases, so the state machine moves on.
            if (moneyVan == null)
            {
                _analytics.SendEvent(new ErrorEvent("TUTORIAL_NO_MONEY_VAN", ErrorEvent.ESeverity.Critical, "Failed to create money van during tutorial"));
            }
            else
            {
                moneyVan.FinishTravelToParkingSlotInstantly();
                VanReferenceOutput.Value = moneyVan.VisualElement;
            }
            
            Finish();
        }
    }
}

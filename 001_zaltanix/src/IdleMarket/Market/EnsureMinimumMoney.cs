/*
 * Tops the market's money up to the Money value when the state is entered. Only the shortfall is
 * added, so a target of 100 with 70 held adds 30; then the action finishes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Market
{
    public class EnsureMinimumMoney : MarketAction
    {
        #region FIELDS

        public FsmInt Money;

        #endregion

        #region METHODS

        public override void OnEnter()
        {
            double totalMoney = GameplaySystem.MarketSystem.GetMoney();
            double missingMoney = Money.Value - totalMoney;
            if (missingMoney > 0)
            {
                GameplaySystem.MarketSystem.AddMoneyAmount(missingMoney);
            }
            Finish();
        }

        #endregion
    }
}

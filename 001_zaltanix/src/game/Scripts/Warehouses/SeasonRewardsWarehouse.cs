/*
 * Holds season rewards; resolving a reward needs no links and always succeeds.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Seasons;

namespace Zaltanix.Game.Scripts.Warehouses
{
    public class SeasonRewardsWarehouse : DataWarehouse<ISeasonReward>
    {
        protected override bool ResolveReferences(ISeasonReward model)
        {
            return true;
        }
    }
}

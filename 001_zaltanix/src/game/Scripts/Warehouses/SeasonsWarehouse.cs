/*
 * Links each season to its rewards when the warehouse resolves it, always reporting success.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zenject;

namespace Zaltanix.Game.Scripts.Warehouses
{
    public class SeasonsWarehouse : DataWarehouse<ISeason>
    {
        [Inject] private IWarehouse<ISeasonReward> _seasonsWarehouse;

        protected override bool ResolveReferences(ISeason model)
        {
            foreach (ISeasonReward seasonReward in _seasonsWarehouse)
            {
                // A reward matches when its id contains the season's prize prefix anywhere, so
                // prefix s3 matches s3_gold. Rewards the season already has are skipped.
                if (seasonReward.Id.Contains(model.PrizesPrefix) && !model.HasReward(seasonReward))
                {
                    model.AddReward(seasonReward);
                }
            }

            return true;
        }
    }
}

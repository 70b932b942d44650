/*
 * Zenject factory that produces ISeasonReward instances through its Create method.
 */
using Zenject;
using Zaltanix.Core.Game.Base.Model.Seasons;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonRewardFactory :  Factory<ISeasonReward>
    {
    }
}

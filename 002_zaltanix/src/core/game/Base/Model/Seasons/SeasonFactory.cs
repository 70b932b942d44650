/*
 * Zenject factory that produces ISeason instances through its Create method.
 */
using Zenject;
using Zaltanix.Core.Game.Base.Model.Seasons;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonFactory :  Factory<ISeason>
    {
    }
}

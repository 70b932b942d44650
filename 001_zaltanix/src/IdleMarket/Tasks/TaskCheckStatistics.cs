/*
 * Raises the stored REACH_EVOLUTION statistic to the market model's current evolution, never
 * lowering it, and then completes in the same call.
 */
using Zaltanix.IdleMarket.Market;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskCheckStatistics : Task
    {
        [Inject] private MarketSystem _marketSystem;

        protected override void DoStart()
        {
            var requiredEvolution = _marketSystem.GetModel().evolution;
            
            // A missing statistic reads as -1, so an evolution of 0 is stored the first time.
            if (_marketSystem.GetStatistic("REACH_EVOLUTION", -1d) < requiredEvolution)
            {
                _marketSystem.SetStatistic("REACH_EVOLUTION", requiredEvolution);
            }
            
            Complete();
        }
    }
}

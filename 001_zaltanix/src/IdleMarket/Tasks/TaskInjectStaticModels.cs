/*
 * Runs container injection on the configuration object from the static game model, so its [Inject]
 * members get filled, then completes.
 */
using zaltanix.taskmanager;
using Zaltanix.IdleMarket.Model;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskInjectStaticModels : Task
    {
        [Inject] private MarketGameStaticModel _gameStaticModel;
        [Inject] private DiContainer _container;

        protected override void DoStart()
        {
            _container.Inject(_gameStaticModel.GetConfiguration());
            
            Complete();
        }
    }
}

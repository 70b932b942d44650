/*
 * Binds one shared StatisticsSystem under its interfaces and its own type, plus a factory that
 * builds a Statistic from a StatisticsDynamicModel.
 */
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    public class DIStatisticsSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<StatisticsSystem>().To<StatisticsSystem>().AsSingle();
            Container.BindFactory< StatisticsDynamicModel, Statistic, Statistic.Factory>();
        }
    }
}

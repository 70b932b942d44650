/*
 * Wraps a StatisticsDynamicModel as an MVC model and copies its id into Id when built; the nested
 * factory passes the data to the constructor.
 */
using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    
    public class Statistic: IModel
    {
        public StatisticsDynamicModel Data { get; set; }
        public string Id { get; set; }
        
        public class Factory : Zenject.Factory<StatisticsDynamicModel, Statistic>
        {
        }

        public Statistic(StatisticsDynamicModel data)
        {
            Id = data.id;
            Data = data;
        }
    }
}

using System;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>
    /// Allows to retrieve and update custom statistics.
    /// Since these statistics are defined by the server, all of them have a string as id, instead of defined enum members.
    /// The specific key names must be known by the client in order to update them, otherwise they won't be in the warehouse.
    /// They are loaded automatically during login/register.
    /// </summary>
    public class StatisticsSystem: IStatisticsProvider
    {
        [Inject] private Statistic.Factory _statisticFactory;
        [Inject] private IWarehouse<Statistic> _statisticsWarehouse;
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;

        /// <summary>
        /// Throws ArgumentException when the id is in neither the warehouse nor the game dynamic
        /// model. Negative amounts are clamped to 0, so progress never goes down.
        /// </summary>
        public void AddProgress(string statisticId, int amount)
        {
            var stat = _statisticsWarehouse.Find(statisticId);
            if (stat == null)
            {
                // If not in warehouse, check the game dynamic model
                var data = _gameDynamicModel.GetStatistic(statisticId);

                if (data == null)
                {
                    throw new ArgumentException(
                        $"No statistic found with id {statisticId}. " +
                        $"Make sure it's being created by the server and loaded in the game dynamic model during login/register.");
                }

                // Builds a Statistic from the model data. The change below is made on that same
                // data object.
                stat = _statisticFactory.Create(data);
            }

            if(amount < 0)
                amount = 0;

            stat.Data.int_value += amount;
        }

        /// <summary>
        /// Looks in the warehouse first, then in the game dynamic model. If neither has the id,
        /// defaultvalue is returned and no Statistic is created.
        /// </summary>
        public int GetProgressValue(string statisticId, int defaultvalue = 0)
        {
            var stat = _statisticsWarehouse.Find(statisticId);
            if (stat == null)
            {
                // If not in warehouse, check the game dynamic model
                var data = _gameDynamicModel.GetStatistic(statisticId);

                if (data == null)
                {
                    return defaultvalue;
                }

                // else, create it it so it's stored in the warehouse
                stat = _statisticFactory.Create(data);
            }

            return stat.Data.int_value;
        }
        
        /// <summary>
        /// Alias of GetProgressMessage. It returns the string_value of the statistic.
        /// </summary>
        public string GetProgressValueAsString(string statisticId, string defaultvalue = "none")
        {
            return GetProgressMessage(statisticId, defaultvalue);
        }
        
        public string GetProgressMessage(string statisticId, string defaultvalue = "none")
        {
            var stat = _statisticsWarehouse.Find(statisticId);
            if (stat == null)
            {
                // If not in warehouse, check the game dynamic model
                var data = _gameDynamicModel.GetStatistic(statisticId);

                if (data == null)
                {
                    return defaultvalue;
                }

                // else, create it it so it's stored in the warehouse
                stat = _statisticFactory.Create(data);
            }

            return stat.Data.string_value;
        }
    }
}

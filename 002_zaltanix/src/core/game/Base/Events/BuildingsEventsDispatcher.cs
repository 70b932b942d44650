/*
 * Polls the building warehouse at a fixed interval and publishes building events on the message
 * bus. It does this by comparing each building with a per-id snapshot taken on the previous poll.
 * Initialize seeds that snapshot, so buildings already present are not reported as new. Tick
 * counts frame time only while the dispatcher is both enabled and initialized, and each due poll
 * runs CheckForEvents, which compares first and refreshes the snapshot afterwards. Builds whose
 * remaining time has run out are closed through the building system.
 */
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.buildings;

namespace Zaltanix.Core.Game.Base.Events
{
    using Zenject;

    public class BuildingsEventsDispatcher : ITickable, IInitializable
    {
        /// <summary>
        /// Seconds between polls, compared against time summed from UnityEngine.Time.deltaTime.
        /// </summary>
        public float checkCycle = 1f;

        [Inject]
        private IWarehouse<Building> _buildingsWarehouse;

        [Inject]
        private IMessageBus _messageBus;

        [Inject]
        private BuildingSystem _buildingSystem;

        private bool _isInitialized;
        private float _timeElapsed;
        private bool _isEnabled;

        /// <summary>
        /// Keyed by building Id; UpdateHistory adds or updates entries and nothing here removes
        /// them.
        /// </summary>
        private IDictionary<string, BuildingStateNode> _buildingsStateHistory;

        public void Enable()
        {
            _isEnabled = true;
            // Restarting the count means the first poll after enabling waits a full cycle.
            _timeElapsed = 0;
        }

        public void Disable()
        {
            _isEnabled = false;
        }

        public void Tick()
        {
            if (_isEnabled && _isInitialized)
            {
                // The tick that reaches the threshold only adds time, and the poll runs on the
                // next tick. With checkCycle 1 and 0.4 s frames the total goes 0.4, 0.8, 1.2, and
                // the fourth tick polls.
                if (_timeElapsed >= checkCycle)
                {
                    _timeElapsed = 0;
                    CheckForEvents();
                }
                else
                {
                    _timeElapsed += UnityEngine.Time.deltaTime;
                }
            }
        }

        public void Initialize()
        {
            // The guard makes repeated calls harmless and keeps the seeded snapshot from being
            // replaced.
            if (!_isInitialized)
            {
                _isInitialized = true;
                _timeElapsed = 0;
                _buildingsStateHistory = new Dictionary<string, BuildingStateNode>();

                UpdateHistory();
            }
        }

        public void CheckForEvents()
        {
            foreach (var building in _buildingsWarehouse)
            {
                CheckIsNew(building);
                CheckFinishedBuilding(building);
            }

            // This must run after the checks, because refreshing first would make every building
            // look known and unchanged.
            UpdateHistory();
        }

        private void UpdateHistory()
        {
            foreach (var building in _buildingsWarehouse)
            {
                BuildingStateNode node;

                if (!_buildingsStateHistory.TryGetValue(building.Id, out node))
                {
                    node = new BuildingStateNode();

                    _buildingsStateHistory.Add(building.Id, node);
                }

                node.isBuilding = building.IsBuilding;
            }
        }

        private void CheckIsNew(Building building)
        {
            // A building missing from the snapshot appeared since the last poll.
            // CheckFinishedBuilding skips it on this pass because it has no node yet.
            if (!_buildingsStateHistory.ContainsKey(building.Id))
            {
                _messageBus.Notify<BuildingCreatedEvent>(
                    new BuildingCreatedEvent
                    {
                        building = building
                    }
                );
            }
        }

        private void CheckFinishedBuilding(Building building)
        {
            BuildingStateNode node;

            if (_buildingsStateHistory.TryGetValue(building.Id, out node))
            {
                BuildingFinishedEvent evt;

                // The building was under construction at the last poll and no longer is, so the
                // build ended elsewhere and only the event is sent.
                if (node.isBuilding && !building.IsBuilding)
                {
                    _messageBus.Notify<BuildingFinishedEvent>(
                        evt = new BuildingFinishedEvent
                        {
                            building = building
                        }
                    );
                }
                else if (building.IsBuilding &&
                         !(_buildingSystem.CalculateBuildRemainingTime(building.Id, building.Level) > 0))
                {
                    // The building is still flagged as building but has no remaining time (zero or
                    // less), so the build is finished here before it is announced.
                    _buildingSystem.FinishBuild(building.Id, true);

                    _messageBus.Notify<BuildingFinishedEvent>(
                        evt = new BuildingFinishedEvent
                        {
                            building = building
                        }
                    );
                }
            }
        }

        private class BuildingStateNode
        {
            public string id;
            public bool isBuilding;
        }
    }
}

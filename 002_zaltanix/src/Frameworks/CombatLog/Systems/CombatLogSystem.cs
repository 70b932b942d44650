/*
 * Keeps a warehouse of combat log entries in step with the local player's game model and answers
 * filtered queries over it. RefreshData sends the refresh call. Only on success does
 * RefreshWarehouses wrap each new entry from the model and register it, after which the caller's
 * callback receives true. FindEntries then walks the warehouse and yields the entries that pass
 * all three filters, and each filter lets everything through at its default value.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.CombatLog.Calls;
using Zaltanix.Frameworks.CombatLog.Model;
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public class CombatLogSystem: ICombatLogSystem
    {
        [Inject]
        private IWarehouse<ICombatLogEntry> _combatLogEntries;
        [Inject]
        private CallRefreshCombatLog.Factory _refreshCallFactory;
        [Inject]
        private CombatLogEntryFactory _entryFactory;
        [Inject(Id = "localplayer")]
        private zaltanix.corebase.IGameDynamicModel _gameDynamicModel;

        /// <summary>
        /// The callback is optional; on failure it receives false and the warehouse is left as it
        /// was.
        /// </summary>
        public void RefreshData(Action<bool> onServerReply = null)
        {
            _refreshCallFactory.Create().Call(call =>
                {
                    RefreshWarehouses();
                    if (onServerReply != null)
                    {
                        onServerReply(true);
                    }
                },
                call =>
                {
                    if (onServerReply != null)
                    {
                        onServerReply(false);
                    }
                });
        }

        /// <summary>
        /// Every entry of the dynamic model that is not yet in the warehouse is made by the factory,
        /// associated with its data and registered; pending references are resolved once after.
        /// </summary>
        private void RefreshWarehouses()
        {
            // A game model that does not expose combat log entries turns the refresh into a no-op.
            var container = _gameDynamicModel as ICombatLogContainer;
            if (container == null)
            {
                return;
            }

            foreach (var entryId in container.CombatLogEntries)
            {
                var data = container.GetCombatLogEntry(entryId);
                // Ids already registered are skipped, so an existing entry keeps the data object
                // it was first associated with; ids whose data is null are skipped too.
                if (data != null && _combatLogEntries.Find(entryId) == null)
                {
                    var entry = _entryFactory.Create();
                    entry.AssociateWith(data);
                    _combatLogEntries.Register(entryId, entry);
                }
            }

            _combatLogEntries.ResolvePending();
        }

        /// <summary>
        /// An iterator: nothing is filtered until the result is enumerated, and each enumeration
        /// reads the warehouse as it is at that time. With contextFilter "arena" and Victory, only
        /// won entries whose Context equals "arena" come out.
        /// </summary>
        public IEnumerable<ICombatLogEntry> FindEntries(string contextFilter = "", EVictoryFilter victoryFilter = EVictoryFilter.None, ETypeFilter typeFilter = ETypeFilter.None)
        {
            foreach (var entry in _combatLogEntries)
            {
                var validContext = IsValidContext(entry, contextFilter);
                var validVictory = IsValidVictory(entry, victoryFilter);
                var validType = IsValidType(entry, typeFilter);

                if (validContext && validVictory && validType)
                {
                    yield return entry;
                }
            }
        }

        private static bool IsValidContext(ICombatLogEntry entry, string context)
        {
            if (string.IsNullOrEmpty(context))
            {
                return true;
            }

            return entry.Context == context;
        }

        /// <summary>
        /// An enum value without a case here lets every entry through; IsValidType does the same.
        /// </summary>
        private static bool IsValidVictory(ICombatLogEntry entry, EVictoryFilter victoryFilter)
        {
            switch (victoryFilter)
            {
                case EVictoryFilter.None: return true;
                case EVictoryFilter.Victory: return entry.IsVictory;
                case EVictoryFilter.Defeat: return !entry.IsVictory;
            }

            return true;
        }

        private static bool IsValidType(ICombatLogEntry entry, ETypeFilter typeFilter)
        {
            switch (typeFilter)
            {
                case ETypeFilter.None: return true;
                case ETypeFilter.Attack: return !entry.IsDefense;
                case ETypeFilter.Defense: return entry.IsDefense;
            }

            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using Zaltanix.Frameworks.CombatLog.Model;

namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public enum EVictoryFilter
    {
        None,
        Victory,
        Defeat
    }

    public enum ETypeFilter
    {
        None,
        Attack,
        Defense
    }

    /// <summary>
    /// The combat log: refreshed from the server, filtered by context, result and type.
    /// </summary>
    public interface ICombatLogSystem
    {
        void RefreshData(Action<bool> onServerReply = null);
        IEnumerable<ICombatLogEntry> FindEntries(string contextFilter = "", EVictoryFilter victoryFilter = EVictoryFilter.None, ETypeFilter typeFilter = ETypeFilter.None);
    }
}

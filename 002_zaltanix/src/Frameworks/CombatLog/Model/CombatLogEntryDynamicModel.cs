/*
 * Holds the raw fields of one combat log entry as public fields, which CombatLogEntry exposes
 * through read-only properties.
 */
using System.Collections.Generic;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntryDynamicModel
    {
        public string id;

        public int time;

        public string opponentId;

        public string opponentNick;

        public int opponentElo;

        public int opponentLevel;

        public string opponentClanId;

        public string opponentClanName;

        public IDictionary<string,string> opponentClanVisuals;

        public string context;

        public bool isVictory;

        public int eloDelta;

        public IDictionary<string,int> resourceDeltas;

        public IDictionary<string,int> itemDeltas;

        public bool isDefense;

        public bool isRevenge;

        public bool isRevengeAvailable;

        /// <summary>
        /// Starts the three dictionaries empty, so lookups and key listings in CombatLogEntry work
        /// on an entry that has no visuals or deltas.
        /// </summary>
        public CombatLogEntryDynamicModel()
        {
            opponentClanVisuals = new Dictionary<string, string>();
            resourceDeltas = new Dictionary<string, int>();
            itemDeltas = new Dictionary<string, int>();
        }
    }
}

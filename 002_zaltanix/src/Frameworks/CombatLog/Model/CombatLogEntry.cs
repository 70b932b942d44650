/*
 * Wraps one CombatLogEntryDynamicModel as a read model. Every property reads through to the Data
 * object set by AssociateWith, and the lookup methods turn missing dictionary keys into fixed
 * default values.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntry: ICombatLogEntry, IModel
    {
        /// <summary>
        /// Null until AssociateWith is called, so AssociateWith must run before any other member is
        /// used.
        /// </summary>
        public CombatLogEntryDynamicModel Data { get; private set; }

        /// <summary>
        /// The setter writes into Data, so the change is seen by anything else holding the same
        /// data object.
        /// </summary>
        public string Id
        {
            get => Data.id;
            set => Data.id = value;
        }

        public int Time => Data.time;

        public string OpponentId => Data.opponentId;

        public string OpponentNick => Data.opponentNick;

        public int OpponentElo => Data.opponentElo;

        public int OpponentLevel => Data.opponentLevel;

        public string OpponentClanId => Data.opponentClanId;

        public string OpponentClanName => Data.opponentClanName;

        public string Context => Data.context;

        public bool IsVictory => Data.isVictory;

        /// <summary>
        /// Derived from isVictory, so every entry is either a victory or a defeat.
        /// </summary>
        public bool IsDefeat => !Data.isVictory;

        public int EloDelta => Data.eloDelta;

        /// <summary>
        /// Is this an entry of a defending action?
        /// </summary>
        public bool IsDefense => Data.isDefense;

        /// <summary>
        /// Is this an entry of an attacking action?
        /// </summary>
        public bool IsAttack => !Data.isDefense;

        public bool IsRevenge => Data.isRevenge;

        public bool IsRevengeAvailable => Data.isRevengeAvailable;

        /// <summary>
        /// These key sets are the ids to pass to the lookup methods below.
        /// </summary>
        public IEnumerable<string> OpponentClanVisualElements => Data.opponentClanVisuals.Keys;
        public IEnumerable<string> ResourceIds => Data.resourceDeltas.Keys;
        public IEnumerable<string> ItemIds => Data.itemDeltas.Keys;
        
        public virtual void AssociateWith(CombatLogEntryDynamicModel data)
        {
            Data = data;
        }

        /// <summary>
        /// A missing element id logs a warning and returns an empty string rather than throwing.
        /// </summary>
        public string GetOpponentClanVisual(string elementId)
        {
            if (!Data.opponentClanVisuals.TryGetValue(elementId, out var elementValue))
            {
                Debug.LogWarning($"No visual element {elementId} found in combat log entry {Id} for the opponents clan.");
                return string.Empty;
            }

            return elementValue;
        }

        /// <summary>
        /// An id absent from resourceDeltas counts as a change of 0; GetItemDelta does the same for
        /// itemDeltas.
        /// </summary>
        public int GetResourceDelta(string resourceId)
        {
            if (!Data.resourceDeltas.TryGetValue(resourceId, out var delta))
            {
                return 0;
            }

            return delta;
        }

        public int GetItemDelta(string itemId)
        {
            if (!Data.itemDeltas.TryGetValue(itemId, out var delta))
            {
                return 0;
            }

            return delta;
        }
    }
}

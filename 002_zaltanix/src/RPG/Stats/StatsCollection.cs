/*
 * Holds at most one stat per StatType and routes each modifier to the stat matching its type.
 * Lookups for absent types return the shared Stat.NullStat, and modifiers for absent types are
 * dropped without error.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.RPG.Stats {
	public class StatsCollection : IEnumerable<IStat> {

		private Dictionary<StatType, IStat> stats;

		public StatsCollection(params IStat[] stats) : this(new List<IStat>(stats)) { }

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two stats share a type, whereas AddStat
		/// replaces the existing entry.
		/// </summary>
		public StatsCollection(List<IStat> stats) {
			this.stats = new Dictionary<StatType, IStat>();
			foreach (IStat stat in stats) {
				this.stats.Add(stat.Type, stat);
			}
		}

		public void AddStats(params IStat[] stats) {
			foreach(var stat in stats) {
				AddStat(stat);
			}
		}

		public void AddStat(IStat stat) {
			if (!stats.ContainsKey(stat.Type)) {
				stats.Add(stat.Type, stat);
			}else {
				stats[stat.Type] = stat;
			}
		}

		public IStat GetStat(StatType statType) {
			
			IStat stat = Stat.NullStat;
			// TryGetValue sets the out value to null on a miss, so the null stat is assigned again
			// afterwards.
			if(!stats.TryGetValue(statType, out stat)) {
				stat = Stat.NullStat;
			}

			return stat;
		}


		public bool HasStat(StatType statType) {
			if(stats.ContainsKey(statType)) {
				return true;
			}
			return false;
		}

		public void AddModifier(StatModifier modifier) {

			IStat stat = null;
			if(stats.TryGetValue(modifier.type, out stat)) {
				stat.AddModifier(modifier);
			}
		}

		public void AddModifierList(IEnumerable<StatModifier> modifiers) {
			foreach (var modifier in modifiers) {
				AddModifier(modifier);
			}
		}

		public void RemoveModifier(StatModifier modifier) {
			IStat stat = null;
			if(stats.TryGetValue(modifier.type, out stat)) {
				stat.DeleteModifier(modifier);
			}
		}

		public void RemoveModifierList(IEnumerable<StatModifier> modifiers) {
			foreach (var modifier in modifiers) {
				RemoveModifier(modifier);
			}
		}

		public void RemoveModifierList(params StatModifier[] stats) {
			RemoveModifierList((IEnumerable<StatModifier>) stats);
		}

		/// <summary>
		/// An absent type resolves to the null stat, whose ClearModifiers does nothing.
		/// </summary>
		public void ClearModifiersOfStat(StatType type) {
			GetStat(type).ClearModifiers();
		}

		public void Clear() {
			stats.Clear();
		}

		/// <summary>
		/// Enumerates the dictionary's values; changing the collection during enumeration makes the
		/// enumerator throw.
		/// </summary>
		public IEnumerator<IStat> GetEnumerator() {
			return (IEnumerator<IStat>) stats.Values.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return (IEnumerator) stats.Values.GetEnumerator();
		}
	}
}

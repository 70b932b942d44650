/*
 * Character template loaded from JSON, holding identity, rarity, level cap, evolution
 * requirements, the experience table, the HP range and curve names that Character looks up in the
 * leveling data. The array properties return clones, so callers cannot change the template's
 * arrays.
 */
using Newtonsoft.Json;

namespace zaltanix.core.model.character {
	public class CharacterStaticModel {

		[JsonProperty] public readonly string id;
		[JsonProperty] public readonly string name;
		[JsonProperty] public readonly string view;

		[JsonProperty] public readonly int rarity;
		[JsonProperty] public readonly int max_level;

		[JsonProperty] string[] evolution_items;
		[JsonProperty] internal int[] evolution_quantity;

		[JsonProperty] internal string[] evolution_resources;
		[JsonProperty] internal int[] evolution_amounts;

		[JsonProperty] public readonly string evolution_target;

		
		[JsonProperty] int[] experience_required;

		[JsonProperty] public readonly string exp_curve;

		/// <summary>
		/// A [min, max] pair; Character reads HP[0] and HP[1] as the stat's limits.
		/// </summary>
		[JsonProperty] private int[] hp;

		[JsonProperty] public readonly string hp_curve;

		public string[] EvolutionItems { get { return (string[])evolution_items.Clone(); } }
		public int[] EvolutionQuantity { get { return (int[])evolution_quantity.Clone(); } }

		public string[] EvolutionResources {
			get {
				if (evolution_resources != null) {
					return (string[])evolution_resources.Clone();
				} else return new string[10];
			}
		}

		public int[] EvolutionAmount { get { return (int[])evolution_amounts.Clone(); } }
		public int[] ExperienceRequired { get { return (int[])experience_required.Clone(); } }
		public int[] HP { get { return (int[])hp.Clone(); } }

	}
}

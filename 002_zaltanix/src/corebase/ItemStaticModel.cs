using Newtonsoft.Json;

namespace zaltanix.corebase
{
    /// <summary> JSON item element </summary>
    public class ItemStaticModel
    {
        /// <summary> Read only. Id from the item. </summary>
        [JsonProperty]
        public readonly string id;

        /// <summary> Read only. Type from the item. </summary>
        [JsonProperty]
        public readonly string type;

        /// <summary> Read only. Indicates if inventory slot is stackable. </summary>
        [JsonProperty]
        public readonly bool is_stackable;

        /// <summary> Read only. Size from the stack. </summary>
        [JsonProperty]
        public readonly int stack_size;

        /// <summary> Private member. Array of categories. </summary>
        [JsonProperty]
        private string[] categories;

        /// <summary> Categories. Array of strings. Cannot be null. </summary>
        [JsonIgnore]
        public string[] Categories
        {
            // Returns a copy, so callers can change the array without touching the template; a
            // missing categories field throws here instead of giving an empty array.
            get { return (string[])categories.Clone(); }
        }

        /// <summary> Read only. Definition key. </summary>
        [JsonProperty]
        public readonly string definition_key;

        /// <summary> Private member. Stats modified. Array of strings. </summary>
        [JsonProperty]
        private string[] stats_modified;

        /// <summary> Private member. Values from the array of stat modified. Array of strings. </summary>
        [JsonProperty]
        private string[] stats_modified_values;

        /// <summary> Stats modified. Array of strings. Cannot be null. </summary>
        [JsonIgnore]
        public string[] StatsModified
        {
            // Copied for the same reason as Categories; this array and StatsModifiedValues line up
            // by index, one value per modified stat.
            get { return (string[])stats_modified.Clone(); }
        }

        /// <summary> Values to the stat modified. Array of strings. Cannot be null. </summary>
        [JsonIgnore]
        public string[] StatsModifiedValues
        {
            get { return (string[])stats_modified_values.Clone(); }
        }

        /// <summary> Private member. Array of crafting materials. </summary>
        [JsonProperty]
        private string[] crafting_materials;

        /// <summary> Private member. Array of crafting amount. </summary>
        [JsonProperty]
        private int[] crafting_amount;

        /// <summary> Crafting materials. Array of strings. Cannot be null. </summary>
        [JsonIgnore]
        public string[] CraftingMaterials
        {
            // Pairs by index with CraftingAmount: material i needs CraftingAmount[i] units, so
            // both arrays must have the same length.
            get { return (string[])crafting_materials.Clone(); }
        }

        /// <summary> Crafting amount. Array of integers. Cannot be null. </summary>
        [JsonIgnore]
        public int[] CraftingAmount
        {
            get { return (int[])crafting_amount.Clone(); }
        }

        /// <summary> Private member. Array of crafting stats. </summary>
        [JsonProperty]
        private string[] crafting_stats;

        /// <summary> Private member. Array of crafting stats amount. </summary>
        [JsonProperty]
        private int[] crafting_stats_amount;

        /// <summary> Crafting stats. Array of strings. Cannot be null. </summary>
        [JsonIgnore]
        public string[] CraftingStats
        {
            // Pairs by index with CraftingStatsAmount, in the same way as materials and amounts.
            get { return (string[])crafting_stats.Clone(); }
        }

        /// <summary> Crafting stats amount. Array of integers. Cannot be null. </summary>
        [JsonIgnore]
        public int[] CraftingStatsAmount
        {
            get { return (int[])crafting_stats_amount.Clone(); }
        }

        /// <summary> Read only. Indicates the crafting currency for this item. </summary>
        [JsonProperty]
        public readonly string crafting_currency;

        /// <summary> Read only. Indicates the crafting cost for this item. </summary>
        [JsonProperty]
        public readonly int crafting_cost;

        /// <summary> Private member, Array of string. Indicates in which level to find this item. </summary>
        [JsonProperty]
        private string[] find_in_levels;

        /// <summary> Find In Levels. Array of strings. Cannot be null.s </summary>
        [JsonIgnore]
        public string[] FindInLevels
        {
            get
            {
                // Unlike the other arrays, a missing find_in_levels becomes an empty array and is
                // cached, so this getter never throws on absent data.
                if (find_in_levels == null)
                {
                    find_in_levels = new string[0];
                }
                return (string[])find_in_levels.Clone();
            }
        }

        /// <summary> Private member. Array of values. Sell price for this item. </summary>
        [JsonProperty]
        private int[] sell_price;

        /// <summary> Sell price. Integer. </summary>
        [JsonIgnore]
        public int SellPrice
        {
            get
            {
                // Only the first entry counts as the sell price; an empty array gives 0, but a
                // missing field throws.
                if (sell_price.Length > 0)
                {
                    return sell_price[0];
                }
                return 0;
            }
        }
    }
}

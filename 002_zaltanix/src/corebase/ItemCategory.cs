using Zaltanix.Lang;

namespace zaltanix.corebase
{
    /// <summary> Defines the ItemCategory class. </summary>
    public class ItemCategory : EnumBaseType
    {
        /// <summary>
        /// Creates a new instance of the ItemCategory class.
        /// </summary>
        /// <param name="name"> Name value. </param>
        public ItemCategory(string name) : base(name)
        {
        }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <returns> Default value. </returns>
        public override EnumBaseType GetDefaultValue()
        {
            // Fields left unset when a value is parsed fall back to NONE, which is why NONE exists
            // beside the real categories.
            return NONE;
        }

        /// <summary> Category value. </summary>
        public static readonly ItemCategory NONE = new ItemCategory("NONE");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory WEAPON = new ItemCategory("WEAPON");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory SHIELD = new ItemCategory("SHIELD");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory HEAD = new ItemCategory("HEAD");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory CHEST = new ItemCategory("CHEST");
        
        /// <summary> Category value. </summary>
        public static readonly ItemCategory FEET = new ItemCategory("FEET");
        
        /// <summary> Category value. </summary>
        public static readonly ItemCategory ONE_HAND = new ItemCategory("ONE_HAND");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory EQUIPPABLE = new ItemCategory("EQUIPPABLE");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory CONSUMABLE = new ItemCategory("CONSUMABLE");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory CRAFTING = new ItemCategory("CRAFTING");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory FRAGMENTS = new ItemCategory("FRAGMENTS");
        /// <summary> Category value. </summary>
        public static readonly ItemCategory ALL = new ItemCategory("ALL");
    }
}

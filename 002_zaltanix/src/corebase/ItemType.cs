using Zaltanix.Lang;

namespace zaltanix.corebase
{
    /// <summary> Defines the ItemType class. </summary>
    public class ItemType : EnumBaseType
    {
        /// <summary> 
        /// Creates a new instance of the ItemType class. 
        /// </summary>
        /// <param name="name"> Name value </param>
        public ItemType(string name) : base(name)
        {
        }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <returns> Default value. </returns>
        public override EnumBaseType GetDefaultValue()
        {
            // Fields left unset when a value is parsed fall back to NONE.
            return NONE;
        }

        /// <summary> Type value. </summary>
        public static readonly ItemType NONE = new ItemType("NONE");

        /// <summary> Type value. </summary>
        public static readonly ItemType ITEM = new ItemType("ITEM");

        /// <summary> Type value. </summary>
        public static readonly ItemType CRAFTING = new ItemType("CRAFTING");

        /// <summary> Type value. </summary>
        public static readonly ItemType PETFRAGMENT = new ItemType("PETFRAGMENT");

        /// <summary> Type value. </summary>
        public static readonly ItemType SLOTITEM = new ItemType("SLOTITEM");

        /// <summary> Category value. </summary>
        public static readonly ItemCategory CHEST = new ItemCategory("CHEST");
    }
}

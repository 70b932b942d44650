using Newtonsoft.Json;

namespace zaltanix.corebase
{
    /// <summary> 
    /// Defines the Slot class.
    /// </summary>
    public class Slot
    {
        /// <summary>
        /// Static member, instance of the class Slot.
        /// </summary>
        public static readonly Slot NullSlot = new Slot(-1, "");

        /// <summary> 
        /// Position within an inventory.
        /// </summary>
        [JsonProperty]
        public int position;

        /// <summary>
        /// Id of the item within a specific inventory slot.
        /// </summary>
        [JsonProperty]
        public string itemId;

        ///<summary>
        /// Creates a new instance of the class Slot.
        /// </summary>
        public Slot() : this(-1, "")
        {
        }

        ///<summary>
        /// Creates a new instance of the class Slot.
        /// </summary>
        /// <param name="position"> Position value. </param>
        /// <param name="itemId"> ID of the item. </param>
        [JsonConstructor]
        internal Slot(int position, string itemId)
        {

            this.position = position;
            this.itemId = itemId;
        }
    }
}

namespace zaltanix.corebase
{
    /// <summary> Defines the ItemDynamicModel class. </summary>
    public class ItemDynamicModel
    {
        /// <summary> Item id. </summary>
        public string id;
        
        /// <summary> Template id. </summary>
        public string templateId;
        
        /// <summary> Level. Default is 0.</summary>
        public int level;
        
        /// <summary> Quantity. </summary>
        public int quantity;
        
        /// <summary> Stats modifieds. </summary>
        public string [] stats_modified;
        
        /// <summary> Stats modifieds values. </summary>
        public string [] stats_modified_values;
        
        /// <summary> Id from the inventory. </summary>
        public string inventory;
    }
}

namespace zaltanix.corebase
{
    /// <summary> Defines the PlayerDynamicModel class. </summary>
    public class PlayerDynamicModel
    {
        /// <summary> Owned characters ID array. </summary>
        public string[] ownedCharactersId;
        
        /// <summary> Owned item ID array. </summary>
        public string[] ownedItemsId;

        /// <summary> Owned building ID array. </summary>
        public string[] ownedBuildingsId;
    }
}

namespace zaltanix.resources
{
    /// <summary>
    /// A resource of the game data (gold, gems, ...). "time" is priced as a resource too: its
    /// conversion is the premium cost of one second.
    /// </summary>
    public class ResourceStaticModel
    {
        public string id;
        public bool premium;
        public int min_warehouse_capacity;

        /// <summary>
        /// Premium cost of one unit; a converted amount is rounded up, so any missing amount
        /// costs at least one premium unit when this is above 0.
        /// </summary>
        public double conversion_to_premium;
    }
}

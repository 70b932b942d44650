namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// The boosters the market offers: a bus of shoppers, faster shops, faster checkouts.
    /// </summary>
    public enum BoosterType
    {
        Bus,
        Shops,
        Checkouts,
    }
}

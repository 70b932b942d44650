namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// A booster's template from the "boosters" section: the random delay between offers, how
    /// long an offer stays up, and the range its reward is rolled in.
    /// </summary>
    public class BoosterStaticModel
    {
        public float min_delay;
        public float max_delay;
        public float show_time;
        public int min_value;
        public int max_value;
    }
}

using System.Collections.Generic;

namespace Zaltanix.Core.Analytics.Boosters
{
    /// <summary>
    /// A design event of a booster, filed under "Boosters" and the booster's id, as the bus
    /// booster sends its "Shown", "Video Watched" and "Dismissed" events.
    /// </summary>
    public class BoosterEvent : DesignEvent
    {
        public BoosterEvent(string name, string boosterId)
            : base(name, null, new List<string> { "Boosters", boosterId })
        {
        }
    }
}

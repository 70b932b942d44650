namespace Zaltanix.Core.Analytics.Events
{
    /// <summary>
    /// A milestone reached (e.g. retention day, videos watched): sent at most once per event object.
    /// </summary>
    public class MilestoneEvent : GameEvent
    {
        public readonly string id;
        public readonly string name;
        public readonly string[] categories;
        public readonly int milestone;

        public bool HasBeenSentBefore;

        public MilestoneEvent(string name, string[] categories, int milestone)
        {
            this.name = name;
            this.categories = categories;
            this.milestone = milestone;
            id = name + "_" + milestone;
        }
    }
}

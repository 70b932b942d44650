using System.Collections.Generic;

namespace Zaltanix.Core.Analytics
{
    public class DesignEvent : IEvent
    {
        /// <summary>
        /// Only Name is required; the other fields default to null.
        /// </summary>
        public readonly string Name;

        // Optional value, you probably won't use it
        public readonly float? Value;

        // Optional custom parameters. This list.
        // can be shared, it is only read. Don't modify.
        public readonly IDictionary<string, string> Parameters;

        // Optional categories.
        // This list can be shared, it is only read. Don't modify.
        public readonly IList<string> Categories;

        /// <summary>
        /// The collections are stored by reference, so a caller changing them later also changes
        /// this event.
        /// </summary>
        public DesignEvent(string name, IDictionary<string, string> parameters = null, IList<string> categories = null, float? value = null)
        {
            Name = name;
            Parameters = parameters;
            Categories = categories;
            Value = value;
        }
    }
}

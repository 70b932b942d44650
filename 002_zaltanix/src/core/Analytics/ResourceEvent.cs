using System.Text.RegularExpressions;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// When user buys something with soft currency in game.
    /// </summary>
    public class ResourceEvent : IEvent
    {
        // regex to identify currencies, which shall contains at least one character (A-Z | a-z)
        
        private static readonly Regex _regex = new Regex(@"[a-zA-Z]");

        /// <summary>
        /// Spelling "Substraction" stays as written, because renaming a member breaks code and data
        /// that use the name.
        /// </summary>
        public enum EType
        {
            Addition,
            Substraction,
            Source = Addition, Income = Addition, ConsumeResource = Substraction // the names 001 uses
        }

        public readonly EType OperationType;
        public readonly string ItemType;
        public readonly string ItemId;
        /// <summary>
        /// The sign of the change comes from OperationType, which suggests an amount that is
        /// normally not negative.
        /// </summary>
        public readonly int ResourceAmount;
        public readonly string ResourceType;

        public ResourceEvent(
            EType eType,
            string itemType,
            string itemId,
            int resourceAmount,
            string resourceType)
        {
            OperationType = eType;
            ItemType = itemType;
            ItemId = itemId;
            ResourceAmount = resourceAmount;
            ResourceType = resourceType;
        }
    }
}

/*
 * App-rating event whose content id and type are both fixed to "APP_RATE".
 */
namespace Zaltanix.Core.Analytics
{
    public class RateEvent : IEvent
    {
        public readonly string contentId;
        public readonly string contentType;
        public readonly float ratingValue;
        public readonly float maxRatingValue;

        /// <summary>
        /// The maximum comes first, so new RateEvent(5, 4) records 4 out of 5. Both arguments
        /// default to 5.
        /// </summary>
        public RateEvent(float newMaxRatingValue = 5, float newRatingValue = 5)
        {
            contentId    = "APP_RATE";
            contentType  = "APP_RATE";
            ratingValue = newRatingValue;
            maxRatingValue = newMaxRatingValue;
        }
    }
}

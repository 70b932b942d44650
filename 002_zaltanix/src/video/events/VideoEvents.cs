/*
 * Message bus events the IronSource provider raises around rewarded video playback. StartedVideo
 * and ClosedVideo carry a type string, while EndedVideo, RewardedVideo and FailedVideo carry no
 * data.
 */
using Zaltanix.Messaging;

namespace zaltanix.video.events
{
    public struct StartedVideo : IMessageBusEvent
    {
        public string type;

        public StartedVideo(string type)
        {
            this.type = type;
        }
    }

    public struct EndedVideo : IMessageBusEvent
    {

    }

    public struct ClosedVideo : IMessageBusEvent
    {
        public string type;

        public ClosedVideo(string type)
        {
            this.type = type;
        }
    }

    public struct RewardedVideo : IMessageBusEvent
    {

    }

    public struct FailedVideo : IMessageBusEvent
    {

    }
}

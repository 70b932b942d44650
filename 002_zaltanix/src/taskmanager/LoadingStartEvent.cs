/*
 * Message bus event carrying the time at which loading started.
 */
using Zaltanix.Messaging;

namespace zaltanix.taskmanager
{
    public struct LoadingStartEvent : IMessageBusEvent
    {
        public float startTime;

        public LoadingStartEvent(float startTime)
        {
            this.startTime = startTime;
        }
    }
}

/*
 * Message bus event carrying a loading end time and its duration, plus the active Unity scene name
 * captured when the event is constructed.
 */
using Zaltanix.Messaging;
using UnityEngine.SceneManagement;

namespace zaltanix.taskmanager
{
    public struct LoadingEndEvent : IMessageBusEvent
    {
        public float endTime;
        public float delta;
        public string scene;

        public LoadingEndEvent(float endTime, float delta)
        {
            this.endTime = endTime;
            this.delta = delta;
            this.scene = SceneManager.GetActiveScene().name;
        }
    }
}

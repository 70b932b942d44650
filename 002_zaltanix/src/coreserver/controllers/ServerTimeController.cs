/*
 * Keeps a server clock as the last synced timestamp plus the whole seconds of realtimeSinceStartup
 * since that sync. SetServerTime resyncs it. Tick, which Zenject calls each frame because the
 * class is an ITickable, publishes one SecondElapsedEvent for each server second passed.
 */
using System;
using Zaltanix.Messaging;
using Zenject;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Server time: the time of the last login reply plus the time elapsed since, on the device
    /// clock until then. Notifies a SecondElapsedEvent each second.
    /// </summary>
    public class ServerTimeController : ITickable, Zaltanix.Core.Game.Utils.ITimeProvider
    {
        public class SecondElapsedEvent : IMessageBusEvent
        {
        }

        [Inject] private IMessageBus _messageBus;

        private int _syncedTimestamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        private float _syncedAt = UnityEngine.Time.realtimeSinceStartup;
        private int _lastSecond = -1;

        public int Time => GetServerTimestamp();

        public void SetServerTime(int timestamp)
        {
            _syncedTimestamp = timestamp;
            _syncedAt = UnityEngine.Time.realtimeSinceStartup;
            _lastSecond = timestamp;
        }

        public int GetServerTimestamp()
        {
            // The elapsed time is truncated: a sync to 1000 at 5.0s, read at 7.9s, gives 1002.
            return _syncedTimestamp + (int)(UnityEngine.Time.realtimeSinceStartup - _syncedAt);
        }

        public DateTime GetServerTime()
        {
            return DateTimeOffset.FromUnixTimeSeconds(GetServerTimestamp()).UtcDateTime;
        }

        public void Tick()
        {
            int now = GetServerTimestamp();
            // The first tick only anchors at the current second and sends no events.
            if (_lastSecond < 0)
                _lastSecond = now;

            // Sends one event per second passed, so a frame gap of 3 seconds sends 3 events in one
            // tick.
            while (_lastSecond < now)
            {
                _lastSecond++;
                _messageBus.Notify<SecondElapsedEvent>(new SecondElapsedEvent());
            }
        }
    }
}

/*
 * Two message-bus payloads with read-only video counts for today and in total: one is raised when
 * playback starts, and one when it finishes, with a success flag.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Events
{
	public class VideoPlaybackStartedEvent : IMessageBusEvent
	{
		public readonly int videoCountToday;
		public readonly int videoCountTotal;

		public VideoPlaybackStartedEvent(int videoCountToday, int videoCountTotal)
		{
			this.videoCountToday = videoCountToday;
			this.videoCountTotal = videoCountTotal;
		}
	}

	public class VideoPlaybackFinishedEvent : IMessageBusEvent
	{
		public readonly bool success;
		public readonly int videoCountToday;
		public readonly int videoCountTotal;
		public VideoPlaybackFinishedEvent(bool success, int videoCountToday, int videoCountTotal)
		{
			this.success = success;
			this.videoCountToday = videoCountToday;
			this.videoCountTotal = videoCountTotal;
		}
	}
}

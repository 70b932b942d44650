// Stand-in for the Photon Chat cloud: the channels, their cached messages and their subscribers, in process.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    /// <summary>
    /// Unlike the Photon Chat cloud, these channels and connections live in static fields of this
    /// process. Only clients in the same process reach one another, and the cached messages stay
    /// until Reset.
    /// </summary>
    public static class ChatService
    {
        public class CachedMessage
        {
            public string Sender;
            public object Message;
        }

        private class Channel
        {
            public readonly List<CachedMessage> Messages = new List<CachedMessage>();
            public readonly List<ChatClient> Subscribers = new List<ChatClient>();
        }

        /// <summary>How many messages a channel keeps for later subscribers.</summary>
        public static int MaxCachedMessages = 100;

        private static readonly object Lock = new object();
        private static readonly Dictionary<string, Channel> Channels = new Dictionary<string, Channel>();
        private static readonly HashSet<ChatClient> Connected = new HashSet<ChatClient>();

        internal static void Join(ChatClient client)
        {
            lock (Lock) Connected.Add(client);
        }

        internal static void Leave(ChatClient client)
        {
            lock (Lock)
            {
                Connected.Remove(client);
                foreach (var channel in Channels.Values) channel.Subscribers.Remove(client);
            }
        }

        /// <summary>Subscribes the client and answers the channel's last messagesFromHistory messages.</summary>
        internal static List<CachedMessage> Subscribe(ChatClient client, string name, int messagesFromHistory)
        {
            lock (Lock)
            {
                var channel = Get(name);
                if (!channel.Subscribers.Contains(client)) channel.Subscribers.Add(client);
                int count = messagesFromHistory < 0 ? channel.Messages.Count : System.Math.Min(messagesFromHistory, channel.Messages.Count);
                return channel.Messages.GetRange(channel.Messages.Count - count, count);
            }
        }

        internal static void Unsubscribe(ChatClient client, string name)
        {
            lock (Lock) Get(name).Subscribers.Remove(client);
        }

        /// <summary>Caches the message and sends it to every subscriber of the channel, the sender included.</summary>
        internal static void Publish(string name, string sender, object message)
        {
            List<ChatClient> subscribers;
            lock (Lock)
            {
                var channel = Get(name);
                channel.Messages.Add(new CachedMessage { Sender = sender, Message = message });
                if (channel.Messages.Count > MaxCachedMessages) channel.Messages.RemoveAt(0);
                subscribers = new List<ChatClient>(channel.Subscribers);
            }
            foreach (var client in subscribers) client.Deliver(name, new[] { sender }, new[] { message });
        }

        /// <summary>Forgets every channel and connection.</summary>
        public static void Reset()
        {
            lock (Lock)
            {
                Channels.Clear();
                Connected.Clear();
            }
        }

        private static Channel Get(string name)
        {
            if (!Channels.TryGetValue(name, out var channel)) Channels[name] = channel = new Channel();
            return channel;
        }
    }
}

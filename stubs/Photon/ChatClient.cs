// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): a client of the in-process ChatService; callbacks reach the listener from Service().
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }
}

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized,
        ConnectingToNameServer,
        ConnectedToNameServer,
        Authenticating,
        Authenticated,
        DisconnectingFromNameServer,
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        DisconnectingFromFrontEnd,
        QueuedComingFromFrontEnd,
        Disconnecting,
        Disconnected
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }

        public AuthenticationValues() { }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    /// <summary>
    /// A channel as this client sees it: the messages received since subscribing.
    /// </summary>
    public class ChatChannel
    {
        public readonly string Name;
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();
        public int MessageLimit;

        public ChatChannel(string name)
        {
            Name = name;
        }

        public int MessageCount => Messages.Count;

        public void Add(string[] senders, object[] messages)
        {
            Senders.AddRange(senders);
            Messages.AddRange(messages);
            while (MessageLimit > 0 && Messages.Count > MessageLimit)
            {
                Senders.RemoveAt(0);
                Messages.RemoveAt(0);
            }
        }

        public void ClearMessages()
        {
            Senders.Clear();
            Messages.Clear();
        }
    }

    /// <summary>
    /// Connects to the in-process ChatService; what the service sends waits in a queue until
    /// Service() hands it to the listener, as Photon's client does.
    /// </summary>
    public class ChatClient
    {
        private readonly IChatClientListener _listener;
        private readonly Queue<System.Action> _incoming = new Queue<System.Action>();

        public ChatState State { get; private set; } = ChatState.Uninitialized;
        public string UserId { get; private set; }
        public string AppId { get; private set; }
        public string AppVersion { get; private set; }
        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();
        public bool CanChat => State == ChatState.ConnectedToFrontEnd;

        public ChatClient(IChatClientListener listener)
        {
            _listener = listener;
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            AppId = appId;
            AppVersion = appVersion;
            UserId = authValues?.UserId;
            SetState(ChatState.ConnectingToFrontEnd);
            Enqueue(() =>
            {
                if (State != ChatState.ConnectingToFrontEnd) return;
                ChatService.Join(this);
                SetStateNow(ChatState.ConnectedToFrontEnd);
                _listener.OnConnected();
            });
            return true;
        }

        public void Disconnect()
        {
            if (State == ChatState.Disconnected || State == ChatState.Uninitialized) return;
            ChatService.Leave(this);
            PublicChannels.Clear();
            SetState(ChatState.Disconnected);
            Enqueue(() => _listener.OnDisconnected());
        }

        /// <summary>Hands what arrived since the last call to the listener.</summary>
        public void Service()
        {
            while (_incoming.Count > 0)
            {
                _incoming.Dequeue()();
            }
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CanChat || channels == null) return false;
            foreach (var name in channels)
            {
                if (!PublicChannels.ContainsKey(name)) PublicChannels[name] = new ChatChannel(name);
                var history = ChatService.Subscribe(this, name, messagesFromHistory);
                var results = new[] { true };
                Enqueue(() => _listener.OnSubscribed(new[] { name }, results));
                if (history.Count > 0)
                {
                    var senders = history.ConvertAll(m => m.Sender).ToArray();
                    var messages = history.ConvertAll(m => m.Message).ToArray();
                    Deliver(name, senders, messages);
                }
            }
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat || channels == null) return false;
            foreach (var name in channels)
            {
                ChatService.Unsubscribe(this, name);
                PublicChannels.Remove(name);
            }
            Enqueue(() => _listener.OnUnsubscribed(channels));
            return true;
        }

        public bool PublishMessage(string channelName, object message, bool forwardAsWebhook = false)
        {
            if (!CanChat || !PublicChannels.ContainsKey(channelName)) return false;
            ChatService.Publish(channelName, UserId, message);
            return true;
        }

        internal void Deliver(string channelName, string[] senders, object[] messages)
        {
            Enqueue(() =>
            {
                if (PublicChannels.TryGetValue(channelName, out var channel)) channel.Add(senders, messages);
                _listener.OnGetMessages(channelName, senders, messages);
            });
        }

        private void Enqueue(System.Action action)
        {
            _incoming.Enqueue(action);
        }

        private void SetState(ChatState state)
        {
            State = state;
            Enqueue(() => _listener.OnChatStateChange(state));
        }

        private void SetStateNow(ChatState state)
        {
            State = state;
            _listener.OnChatStateChange(state);
        }
    }
}

/*
 * Runs the game's Photon Chat connection and keeps an in-memory message history for each channel,
 * newest first. A LoginOkEvent on the message bus triggers Connect, and OnConnected then joins the
 * chatRegion channel. Photon delivers that callback and every other listener callback from the
 * Service call in Update. Outgoing messages are serialized to JSON, published to Photon, added to
 * local history and sent to the game server. Incoming Photon batches and server history are
 * decoded into the same history and announced as ChatMessageReceivedEvent, while disconnects after
 * Connect start a Reconnect coroutine that retries until connected or until
 * ChatSettings.ReconnectTimeout passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.chat;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.core.game.chat.events;
using zaltanix.core.model.character;
using zaltanix.json;
using zaltanix.kernel;
using zaltanix.corebase;
using zaltanix.corebase.user;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;
using Zaltanix.Kernel;

namespace zaltanix.core.game.chat {
	public class ChatController : MonoBehaviour, IChatClientListener, IInitializable, IDisposable {
		/// <summary>
		/// One history entry: the JSON string as published or received, kept alongside the decoded
		/// message built from it.
		/// </summary>
		public class MessagesHistoryModel {
			public string EncodedMessage;
			public IChatMessage DecodedMessage;

			public MessagesHistoryModel(string encodedMessage, IChatMessage decodedMessage) {
				EncodedMessage = encodedMessage;
				DecodedMessage = decodedMessage;
			}
		}

		[Inject] protected ChatSettings _chatSettings;
		[Inject] protected UserController _userController;
		[Inject] IMessageBusGlobalSubscriber _messageBus;
		[Inject] IWarehouse<Character> _characterWarehouse;
		[Inject] IJsonSystem _json;
		[Inject] ChatMessageFactory _chatMessageFactory;
		[Inject] ServerTimeController _serverTime;
		[Inject] IGameStaticModel _gameStaticModel;
		[Inject] CallFactory _callFactory;
		[Inject] ClanSystem _clanSystem;

		private readonly Dictionary<string, List<MessagesHistoryModel>> _messagesHistory = new Dictionary<string, List<MessagesHistoryModel>>();
		/// <summary>
		/// The delegate is kept in a field so UnSubscribeToEvents can pass the same instance that
		/// was subscribed; a new lambda would not match it.
		/// </summary>
		private Action<IMessageBusEvent> _onLoginOk;
		/// <summary>
		/// Stays false until the first OnGetMessages batch after Connect arrives, and that batch is
		/// dropped; later batches are processed.
		/// </summary>
		private bool _firstMessageLoadDone = false;

		/// <summary>
		/// True from OnConnected until the next OnDisconnected or Connect.
		/// </summary>
		public bool IsConnected { get; private set; }

		/// <summary>
		/// The default channel for the parameterless overloads and the channel joined in
		/// OnConnected; as a public MonoBehaviour field it can be set in the inspector.
		/// </summary>
		public string chatRegion;
		private ExitGames.Client.Photon.Chat.ChatClient _chatClient;
		private Character _user;

		/// <summary>
		/// Set by Connect, and cleared by OnApplicationQuit or when Reconnect times out;
		/// OnDisconnected starts reconnection only while it is true.
		/// </summary>
		private bool _reconnect = false;
		private Coroutine _reconnectCoroutine = null;

		public void Initialize() {
			SubscribeToEvents();
		}

		private void Update() {
			// Photon Chat does its network work and invokes this class's listener callbacks inside
			// Service, so nothing arrives unless it is called every frame; the client stays null
			// until Connect runs.
			if (_chatClient != null) _chatClient.Service();
		}

		public void Dispose() {
			UnSubscribeToEvents();
			// The chat client is not disconnected here; only the bus subscription and the local
			// history are dropped.
			_messagesHistory.Clear();
		}

		public void SubscribeToEvents() {

			_onLoginOk = (a) => {
				Connect();
			};

			_messageBus.Subscribe<LoginOkEvent>(_onLoginOk);
		}

		public void UnSubscribeToEvents() {

			_messageBus.UnSubscribe<LoginOkEvent>(_onLoginOk);
		}

		public void Connect() {
			// Every call creates a fresh ChatClient with this object as listener, including calls
			// made from Reconnect.
			_chatClient = new ChatClient(this);
			// The main player's character is looked up by "MAIN_PLAYER-" plus the user id;
			// PublishMessage repeats the lookup if this returns null.
			_user = _characterWarehouse.Find("MAIN_PLAYER-" + _userController.GetIdUser());

			ExitGames.Client.Photon.Chat.AuthenticationValues authValues = new ExitGames.Client.Photon.Chat.AuthenticationValues();
			// The nick becomes the Photon user id, which is the sender name that OnGetMessages
			// compares against to skip the player's own messages.
			authValues.UserId = _userController.GetNick();


			IsConnected = false;
			_firstMessageLoadDone = false;
			_reconnect = true;
			string chatProtocolVersion = _chatSettings.ProtocolVersion;
			// Editor and debug builds get "_development" and other builds get "_production", so a
			// ProtocolVersion of "3" becomes "3_development" in the editor and Photon keeps the
			// two groups of clients apart.
			chatProtocolVersion = (Application.isEditor || Debug.isDebugBuild) ? chatProtocolVersion + "_development" : chatProtocolVersion + "_production";
			_chatClient.Connect(_chatSettings.AppId, chatProtocolVersion, authValues);
		}

		public void Disconnect() {
			if (_chatClient != null) {
				_chatClient.Disconnect();
			}
		}

		/// <summary>
		/// Publicamos un mensaje a la region general
		/// </summary>
		public bool PublishMessage(string message) {
			return PublishMessage(message, chatRegion);
		}

		/// <summary>
		/// Publicamos un mensaje a un canal especifico
		/// </summary>
		public bool PublishMessage(string message, string channel) {
			if (!ValidateMessage(message)) {
				return false;
			}

			// The character may not have been in the warehouse when Connect ran, so the lookup is
			// retried here before Level is read.
			if (_user == null) {
				_user = _characterWarehouse.Find("MAIN_PLAYER-" + _userController.GetIdUser());
			}

			IChatMessage iChatMessage = _chatMessageFactory.Create();
			iChatMessage.SenderId = _userController.GetNick();
			iChatMessage.MessageText = message;
			iChatMessage.Elo = _userController.GetElo();
			iChatMessage.Level = _user.Level;
			// Non-members send an empty ClanId rather than null.
			if (_clanSystem.IsMember()) {
				iChatMessage.ClanId = _userController.View.Model.clanId;
			} else {
				iChatMessage.ClanId = string.Empty;
			}
			
			iChatMessage.TimeStamp = _serverTime.GetServerTimestamp();

			string json = EncodeMessage(iChatMessage);

			_chatClient.PublishMessage(channel, json, false);

			// Added to local history at once because OnGetMessages drops messages whose sender is
			// the player's own nick, so the player's own message never comes back through Photon.
			AddMessageToHistory(channel, json, iChatMessage);

			// A copy also goes to the game server through CallAddMessage, and the result of that
			// call is only logged.
			SendMessageToServer(channel, json);

			// True means the message passed ValidateMessage and was handed on; neither the Photon
			// publish nor the server call affects the return value.
			return true;
		}

		private bool ValidateMessage(string message) {
			// Accepts lengths from 1 to MaxMessageLength inclusive: with the default of 140, a
			// 140-character message passes, while a 141-character or empty one fails.
			if (message.Length > _chatSettings.MaxMessageLength || message.Length < 1) {
				return false;
			}

			return true;
		}

		public Dictionary<string, IChatMessage> GetLastMessage() {
			return GetLastMessage(chatRegion);
		}

		public Dictionary<string, IChatMessage> GetLastMessage(string channel) {
			Dictionary<string, IChatMessage> lastMessages = new Dictionary<string, IChatMessage>();

			var chatHistory = GetMessageHistory(channel);

			if (chatHistory != null && chatHistory.Count > 0) {
				// History is kept newest first, so index 0 is the latest message; the result holds
				// at most one entry, keyed by its sender, and is empty for an unknown or empty
				// channel.
				var lastMessage = chatHistory[0].DecodedMessage;
				lastMessages.Add(lastMessage.SenderId, lastMessage);
			}

			return lastMessages;
		}

		/// <summary>
		/// Obtenemos los mensajes de la region general
		/// </summary>
		public List<ChatMessagePair> GetMessages() {
			return GetChannelMessages(chatRegion);
		}

		/// <summary>
		/// Optenemos un ChatChannel
		/// </summary>
		public ExitGames.Client.Photon.Chat.ChatChannel GetChannel(string channel) {
			ExitGames.Client.Photon.Chat.ChatChannel chatChannel = null;
			// Returns null when the client is not subscribed to that public channel.
			_chatClient.PublicChannels.TryGetValue(channel, out chatChannel);
			return chatChannel;
		}

		/// <summary>
		/// Optenemos los mensajes de un canal espesifico
		/// </summary>
		public List<ChatMessagePair> GetChannelMessages(string channel) {
			var messagesPairs = new List<ChatMessagePair>();
			var messageHistory = GetMessageHistory(channel);

			// The pairs keep history order, newest first; an unknown channel gives an empty list
			// rather than null.
			if (messageHistory != null) {
				foreach (var messasgeHistory in messageHistory) {
					messagesPairs.Add(new ChatMessagePair(messasgeHistory.DecodedMessage.SenderId, messasgeHistory.DecodedMessage));
				}

				return messagesPairs;
			} else return messagesPairs;
		}

		/// <summary>
		/// Returns the stored list itself, so a caller that modifies it changes the history;
		/// returns null for a channel with no messages yet.
		/// </summary>
		public List<MessagesHistoryModel> GetMessageHistory(string channel) {
			if (!_messagesHistory.ContainsKey(channel)) {
				return null;
			}

			return _messagesHistory[channel];
		}

		private void AddMessageToHistory(string channel, string encodedMessage, IChatMessage decodedMessage) {

			List<MessagesHistoryModel> listMessageHistory = null;

			if (!_messagesHistory.ContainsKey(channel)) {
				listMessageHistory = new List<MessagesHistoryModel>();
				_messagesHistory.Add(channel, listMessageHistory);
			} else {
				listMessageHistory = _messagesHistory[channel];
			}

			ConfigurationStaticModel config = _gameStaticModel.GetConfiguration();

			// Once the list reaches max_history_messages, the oldest entry at the end is dropped
			// before the new one goes in at the front: with a cap of 3 and [C, B, A], adding D
			// gives [D, C, B].
			if (listMessageHistory.Count >= config.max_history_messages) {
				int index = listMessageHistory.Count - 1;
				listMessageHistory.RemoveAt(index);
			}

			listMessageHistory.Insert(0, new MessagesHistoryModel(encodedMessage, decodedMessage));
		}

		private void SendMessageToServer(string channel, string message) {

			CallAddMessage call = _callFactory.Create<CallAddMessage>();

			call.message = message;
			call.channel = channel;

			call.Call(a => {
				Debug.Log("PHOTON CHAT: Message sent to the server.");
			}, a => {
				Debug.Log("PHOTON CHAT: Error sending message to the server");
			});
		}

		public void GetChatHistoryFromServer(string channel) {

			CallGetHistory call = _callFactory.Create<CallGetHistory>();

			call.channel = channel;

			// chat_history is read only on success; ProcessMessageHistory inserts each entry at
			// the front, so an array [m1, m2, m3] ends up in history as [m3, m2, m1].
			call.Call(a => {
				ProcessMessageHistory(channel, call.chat_history);
			}, a => {
				Debug.Log("PHOTON CHAT: Error retrieving chat history from the server");
			});
		}

		private string EncodeMessage(IChatMessage message) {
			return _json.SerializeObject(message);
		}

		/// <summary>
		/// Takes object because Photon hands messages over as object; ToString yields the JSON
		/// text, which is populated into a fresh factory-made message.
		/// </summary>
		private IChatMessage DecodeMessage(object message) {
			string jsonText = message.ToString();
			var chatMessage = _chatMessageFactory.Create();
			_json.PopulateObject(jsonText, chatMessage);
			return chatMessage;
		}

		private IEnumerator Reconnect() {
			float reconnectStartTime = Time.time;

			// Connect is called only once the client has dropped to Disconnected, so an attempt
			// still in progress is left to finish.
			while (_reconnect && _chatClient.State != ChatState.ConnectedToFrontEnd) {

				if (_chatClient.State == ChatState.Disconnected) {
					Connect();
				}

				yield return new WaitForSeconds(_chatSettings.ReconnectTime);

				// The timeout is measured from the coroutine's start: with ReconnectTime 1 and
				// ReconnectTimeout 60, the loop makes about 60 checks, then clears _reconnect and
				// ends.
				if (Time.time - reconnectStartTime > _chatSettings.ReconnectTimeout) {
					_reconnect = false;
				}

			}

			yield return null;
		}
		private void OnApplicationQuit() {
			// Cleared first so that any OnDisconnected following the disconnect below cannot start
			// a new Reconnect coroutine.
			_reconnect = false;

			if (_reconnectCoroutine != null) {
				StopCoroutine(_reconnectCoroutine);
				_reconnectCoroutine = null;
			}

			if (_chatClient != null) {
				_chatClient.Disconnect();
			}

			UnSubscribeToEvents();
		}

		public void SubscribeToChannel(string channel) {
			SubscribeToChannel(channel, 0);
		}

		public void SubscribeToChannels(string[] channels) {
			SubscribeToChannels(channels, 0);
		}

		public void SubscribeToChannel(string channel, int history) {
			SubscribeToChannels(new string[] { channel }, history);
		}
		public void SubscribeToChannels(string[] channels, int history) {
			// history is the number of past messages Photon sends on subscribing; the overloads
			// without it pass 0.
			_chatClient.Subscribe(channels, history);
		}

		public void UnsubscribeToChannel(string channel) {
			_chatClient.Unsubscribe(new string[] { channel });
		}

		public void UnsubscribeToChannel(string[] channels) {
			_chatClient.Unsubscribe(channels);
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void DebugReturn(DebugLevel level, string message) {
			Debug.Log("PHOTON CHAT: " + message);
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnChatStateChange(ChatState state) {
			Debug.Log("PHOTON CHAT: Chat State Change: " + state.ToString());
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnConnected() {
			IsConnected = true;

			// A successful connection ends any running Reconnect coroutine.
			if (_reconnectCoroutine != null) {
				StopCoroutine(_reconnectCoroutine);
				_reconnectCoroutine = null;
			}

			Debug.Log("PHOTON CHAT: Chat connected");

			ConfigurationStaticModel config = _gameStaticModel.GetConfiguration();
			// Asks for up to max_history_messages cached messages; these arrive through
			// OnGetMessages, which drops its first batch after Connect.
			SubscribeToChannel(chatRegion, config.max_history_messages);
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnDisconnected() {
			IsConnected = false;

			// Starts only after Connect has set _reconnect and when no coroutine is already
			// running; Disconnect leaves the flag set, so a disconnect requested through it also
			// starts reconnection.
			if (_reconnect && _reconnectCoroutine == null) {
				_reconnectCoroutine = StartCoroutine(Reconnect());
			}

			Debug.Log("PHOTON CHAT: Chat disconnected");
			// Listeners get this event on every disconnect, including ones that reconnection
			// follows.
			_messageBus.Notify<ChatDisconnectEvent>(default(ChatDisconnectEvent));
		}

		/// <summary>
		/// Each channel's array goes through the per-channel overload; a null map does nothing.
		/// </summary>
		public void ProcessMessageHistory(Dictionary<string, string[]> chatHistory) {

			if (chatHistory != null) {
				foreach (var channel in chatHistory) {

					var key = channel.Key;
					var messages = channel.Value;

					ProcessMessageHistory(key, messages);
				}
			}
		}

		public void ProcessMessageHistory(string channelName, string[] encodedMessages) {

			var senders = new string[encodedMessages.Length];
			var messages = new IChatMessage[encodedMessages.Length];

			for (int i = 0; i < encodedMessages.Length; i++) {
				var encodedMessage = encodedMessages[i];
				var decodedMessage = DecodeMessage(encodedMessage);

				senders[i] = decodedMessage.SenderId;
				messages[i] = decodedMessage;

				AddMessageToHistory(channelName, encodedMessage, decodedMessage);
			}

			// Unlike OnGetMessages, messages from the player's own nick are kept here, and one
			// event covers the whole array; an empty array raises no event.
			if (messages.Length > 0) {
				_messageBus.Notify<ChatMessageReceivedEvent>(new ChatMessageReceivedEvent(channelName, senders, messages));
			}
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnGetMessages(string channelName, string[] senders, object[] messages) {

			// To avoid to load all the cached messages when the client (re)subscribe to a channel, we have a variable that indicate if the load of the messages has been done
			if (_firstMessageLoadDone) {
				// Photon passes parallel arrays where senders[i] sent messages[i]; the lists are
				// sized for the whole batch even though the player's own messages are skipped.
				List<IChatMessage> decodedMessages = new List<IChatMessage>(messages.Length);
				List<string> decodedSenders = new List<string>(messages.Length);
				for (int i = 0; i < senders.Length; i++) {
					if (senders[i] != _userController.GetNick()) {

						// The cast holds for messages from PublishMessage, which publishes the
						// JSON as a string.
						var encodedMessage = (string)messages[i];
						var decodedMessage = DecodeMessage(encodedMessage);

						decodedMessages.Add(decodedMessage);
						decodedSenders.Add(senders[i]);
						AddMessageToHistory(channelName, encodedMessage, decodedMessage);
					}
				}

				Debug.Log("PHOTON CHAT: New message recieved from channel " + channelName);

				var receivedMessages = decodedMessages.ToArray();

				if (receivedMessages.Length > 0) {
					_messageBus.Notify<ChatMessageReceivedEvent>(new ChatMessageReceivedEvent(channelName, decodedSenders.ToArray(), receivedMessages));
				}
			} else {
				// The first batch after each Connect, counted per connection rather than per
				// channel, only sets the flag; its messages are neither stored nor announced.
				_firstMessageLoadDone = true;
			}
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnPrivateMessage(string sender, object message, string channelName) {
			Debug.Log("PHOTON CHAT: Private message recieved from " + sender);
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message) {
			Debug.Log("PHOTON CHAT: Status Updated");
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnSubscribed(string[] channels, bool[] results) {
			Debug.Log("PHOTON CHAT: Subscribed to channel " + channels[0]);
			// ChatConnectEvent is raised here, after the subscription that OnConnected starts,
			// rather than in OnConnected itself.
			_messageBus.Notify<ChatConnectEvent>(default(ChatConnectEvent));
		}

		/// <summary>
		/// PUN CALLBACK
		/// </summary>
		public void OnUnsubscribed(string[] channels) {
			Debug.Log("PHOTON CHAT: Unsubscribed from channel " + channels[0]);
		}
	}
}

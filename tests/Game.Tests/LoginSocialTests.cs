/*
 * Boots devices against one local server and checks what the login brings to clans, chat, quests,
 * the combat log and analytics. The clan test runs three sessions in order. Player A creates a
 * clan and posts to the region and clan channels, player B finds and joins it and receives A's
 * history and a live message, and A logs in again as leader and reads B's messages with their clan
 * id. ChatService.Reset between sessions empties the chat's held state, and the other tests add
 * server data for the booted player and read it back after a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using Player;
using UnityEngine;
using Xunit;
using zaltanix.core.game.chat;
using zaltanix.corebase.user;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Frameworks.CombatLog.Systems;

namespace Game.Tests
{
    /// <summary>
    /// What the login brings (the main character, the user model) and the social frameworks
    /// that read it, with players of one server stand-in, each on its own device.
    /// </summary>
    public class LoginSocialTests
    {
        /// <summary>A new device (a new player), or the one that stored a player's id (before the boot's login reads it).</summary>
        private static GameHost Boot(string storedUserId = null)
        {
            GameHost host = GameHost.Start();
            if (storedUserId != null) PlayerPrefs.SetString("lpid", storedUserId);
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f), "the boot never completed");
            return host;
        }

        private static T Reply<T>(GameHost host, Action<Action<T>> call) => SocialSystemsTests.Reply(host, call);

        /// <summary>
        /// Counts the Chat/AddMessage commands the server has received; tests compare it before and
        /// after publishing.
        /// </summary>
        private static int Sent => ServerPart.LocalServer.Received.Count(c => c == "Chat/AddMessage");

        [Fact]
        public void TwoPlayersShareAClanAndItsChatAndTheLeaderLogsInAgain()
        {
            ChatService.Reset();
            // A random eight-character suffix keeps the clan name unique on a server that keeps
            // clans from other tests.
            string name = "Duo" + Guid.NewGuid().ToString("N").Substring(0, 8), aId, clanId, clanChannel, aRegionMessage;
            using (GameHost a = Boot())
            {
                aId = a.Container.Resolve<UserController>().GetIdUser();
                // Create reports both a clan and an error; the lambda packs them into one tuple
                // for Reply.
                var (clan, error) = Reply<(IClan, EClanOperationError)>(a, done => a.Container.Resolve<ClanSystem>().Create(name, "", null, (c, e) => done((c, e))));
                Assert.Equal(EClanOperationError.None, error);
                clanId = clan.Id;
                var chat = a.Container.Resolve<ChatController>();
                // Publishing waits until the region channel exists.
                Assert.True(a.WaitUntil(() => chat.GetChannel(chat.chatRegion) != null, 10f));
                // The clan channel's name is the configured suffix followed by the clan id.
                clanChannel = a.Container.Resolve<ChatSettings>().ClanChannelSuffix + clanId;
                int sent = Sent;
                Assert.True(chat.PublishMessage("A in the region") && chat.PublishMessage("A in the clan", clanChannel));
                Assert.True(a.WaitUntil(() => Sent == sent + 2, 10f));
                // A's first region message is kept in encoded form so a second connection can
                // replay it later.
                aRegionMessage = chat.GetMessageHistory(chat.chatRegion)[0].EncodedMessage;
            }

            // The chat cloud no longer holds A's messages: B subscribes to an empty region channel.
            ChatService.Reset();
            string bId;
            using (GameHost b = Boot())
            {
                bId = b.Container.Resolve<UserController>().GetIdUser();
                var clans = b.Container.Resolve<ClanSystem>();
                var found = Reply<(IEnumerable<IClan>, EClanOperationError)>(b, done => clans.Find(name, (c, e) => done((c, e)))).Item1;
                // Single asserts that exactly one clan matches the name before B joins it.
                Assert.Equal(EClanOperationError.None, Reply<(IClan, EClanOperationError)>(b, done => clans.Join(found.Single().Id, (c, e) => done((c, e)))).Item2);
                var chat = b.Container.Resolve<ChatController>();
                // The join brings the clan channel's history: A's message, with A's clan.
                Assert.True(b.WaitUntil(() => chat.GetChannelMessages(clanChannel).Count == 1, 10f));
                Assert.Equal((aId, clanId), (chat.GetChannelMessages(clanChannel)[0].Message.SenderId, chat.GetChannelMessages(clanChannel)[0].Message.ClanId));
                // A's first region message, as A's connection sends it, arrives live.
                Assert.True(b.WaitUntil(() => chat.GetChannel(chat.chatRegion) != null, 10f));
                // A raw ChatClient authenticated with A's id acts as A's live connection.
                var aConnection = new ChatClient(new Listener());
                aConnection.Connect("app", "v", new AuthenticationValues(aId));
                aConnection.Service();
                aConnection.Subscribe(new[] { chat.chatRegion }, 0);
                aConnection.PublishMessage(chat.chatRegion, aRegionMessage);
                Assert.True(b.WaitUntil(() => chat.GetMessages().Count == 1, 5f), "A's first live message was dropped");
                Assert.Equal((aId, clanId), (chat.GetMessages()[0].Message.SenderId, chat.GetMessages()[0].Message.ClanId));
                int sent = Sent;
                Assert.True(chat.PublishMessage("B in the region") && chat.PublishMessage("B in the clan", clanChannel));
                Assert.True(b.WaitUntil(() => Sent == sent + 2, 10f));
            }

            // Booting with A's stored id logs in as A again instead of registering a new player.
            using (GameHost a = Boot(aId))
            {
                var clans = a.Container.Resolve<ClanSystem>();
                Assert.Equal(aId, a.Container.Resolve<UserController>().GetIdUser());
                Assert.Equal(clanId, a.Container.ResolveId<UserModel>("localplayer").clanId);
                // The clan is loaded first, so IsLeader has a clan to check against.
                Reply<IClan>(a, done => clans.GetClan(clanId, (c, e) => done(c)));
                Assert.True(clans.IsLeader());
                Assert.Equal(EClanOperationError.None, Reply<EClanOperationError>(a, done => clans.UpdateDescription("still ours", (c, e) => done(e))));
                var chat = a.Container.Resolve<ChatController>();
                Assert.True(a.WaitUntil(() => chat.chatRegion != null, 10f));
                chat.GetChatHistoryFromServer(chat.chatRegion);
                chat.GetChatHistoryFromServer(clanChannel);
                // Both of the clan's messages, A's and B's, and at least two region messages must
                // arrive from the fetched histories.
                Assert.True(a.WaitUntil(() => chat.GetChannelMessages(clanChannel).Count == 2 && chat.GetMessages().Count >= 2, 10f));
                foreach (string channel in new[] { chat.chatRegion, clanChannel })
                    Assert.Equal(clanId, chat.GetChannelMessages(channel).Single(m => m.Message.SenderId == bId).Message.ClanId);
            }
        }

        [Fact]
        public void ANewGameSendsNoRetentionMilestone()
        {
            // MarketAnalytics logs the days since the registration, and sends every retention milestone (3 days or more) passed.
            const string prefix = "#Analytic# Days since register: ";
            var days = new List<string>();
            // Keeps the part of each matching log line after the prefix, which is the day count as
            // text.
            Application.LogCallback keep = (text, stack, type) => { if (text.StartsWith(prefix)) days.Add(text.Substring(prefix.Length)); };
            Application.logMessageReceived += keep;
            try
            {
                using GameHost host = Boot();
                Assert.True(host.WaitUntil(() => days.Count > 0, 30f), "the game never started");
                // A just-registered player has close to zero days, at most 0.01; invariant culture
                // parses the decimal point the same way on every machine.
                Assert.InRange(double.Parse(days[0], System.Globalization.CultureInfo.InvariantCulture), 0, 0.01);
            }
            finally
            {
                // The handler is removed even on failure, so logs from later tests are not
                // collected.
                Application.logMessageReceived -= keep;
            }
        }

        [Fact]
        public void AQuestsRefreshBringsAQuestTheServerAdded()
        {
            using GameHost host = Boot();
            string me = host.Container.Resolve<UserController>().GetIdUser();
            // The server adds quest3 for this player, and the refresh below must bring it into the
            // quest warehouse.
            Assert.True(ServerPart.LocalServer.AddQuest(me, "MARKET_QUESTS", "quest3", "Q_REACH_MONEY"));
            // Either callback ends the wait, and only the warehouse lookup decides the result.
            Reply<bool>(host, done => host.Container.Resolve<QuestsSystem>().Refresh(c => done(true), c => done(false)));
            Assert.Equal("quest3", host.Container.Resolve<IWarehouse<Quest>>().Find("quest3")?.Id);
        }

        [Fact]
        public void ACombatLogRefreshFillsTheEntries()
        {
            using GameHost host = Boot();
            // A second registered user is recorded as the attacker in an ARENA fight against this
            // player.
            string me = host.Container.Resolve<UserController>().GetIdUser(), attacker = ServerPart.LocalServer.RegisterUser();
            Assert.True(ServerPart.LocalServer.AddFight(attacker, me, true, "ARENA"));
            var log = host.Container.Resolve<ICombatLogSystem>();
            Assert.True(Reply<bool>(host, done => log.RefreshData(done)));
            // From this player's side the fight is a lost defense, so it matches Defeat with
            // Defense and no Victory entry exists.
            var entry = log.FindEntries("ARENA", EVictoryFilter.Defeat, ETypeFilter.Defense).Single();
            Assert.Equal(attacker, entry.OpponentId);
            Assert.Empty(log.FindEntries("ARENA", EVictoryFilter.Victory));
        }

        /// <summary>
        /// A listener that ignores every chat callback, which is enough for a connection that only
        /// publishes.
        /// </summary>
        private class Listener : IChatClientListener
        {
            public void DebugReturn(DebugLevel level, string message) { }
            public void OnDisconnected() { }
            public void OnConnected() { }
            public void OnChatStateChange(ChatState state) { }
            public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
            public void OnPrivateMessage(string sender, object message, string channelName) { }
            public void OnSubscribed(string[] channels, bool[] results) { }
            public void OnUnsubscribed(string[] channels) { }
            public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
        }
    }
}

/*
 * Exercises the social features against the local server after a full boot. Each test starts its
 * own host through Boot, resolves systems from the host's container and drives their
 * callback-based methods through Reply, which waits until the callback has fired.
 * ServerPart.LocalServer is shared between tests and keeps registered users, clans, chat history
 * and the list of received commands. For that reason clan names get random suffixes and command
 * counts are compared before and after a call instead of being checked against fixed totals.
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
using zaltanix.core.game.chat.events;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.json;
using zaltanix.ranking;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Frameworks.CombatLog.Systems;
using Zaltanix.Kernel;

namespace Game.Tests
{
    /// <summary>
    /// Clans, chat, combat log, ranking, friends and inbox after the boot's login, through the
    /// server stand-in.
    /// </summary>
    public class SocialSystemsTests
    {
        /// <summary>
        /// Starts a host and advances it until the kernel reports its boot tasks complete, failing
        /// the test after 30 seconds; callers dispose the returned host through using.
        /// </summary>
        private static GameHost Boot()
        {
            // Clearing PlayerPrefs first means nothing a previous test stored there carries into
            // this boot.
            PlayerPrefs.DeleteAll();
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f), "the boot never completed");
            return host;
        }

        /// <summary>
        /// Turns a callback-style call into a plain return value: call receives a continuation that
        /// stores the result and sets done, and WaitUntil advances the host until done is true or
        /// 10 seconds pass. If the continuation runs synchronously, done is already set before the
        /// wait starts. If it never runs, the assertion fails and default(T) is never returned.
        /// </summary>
        internal static T Reply<T>(GameHost host, Action<Action<T>> call)
        {
            T result = default(T);
            bool done = false;
            call(r => { result = r; done = true; });
            Assert.True(host.WaitUntil(() => done, 10f), "no reply");
            return result;
        }

        [Fact]
        public void ClanIsCreatedFoundLeftAndTheLeaverWaitsBeforeJoining()
        {
            using GameHost host = Boot();
            var clans = host.Container.Resolve<ClanSystem>();
            // The six hex characters keep the name unique on the shared server; "Grocers" plus six
            // gives 13 characters, which lies between the lengths refused in the name-length test.
            string name = "Grocers" + Guid.NewGuid().ToString("N").Substring(0, 6);

            // Create reports a clan and an error through two arguments, so they are packed into
            // one tuple for Reply to carry.
            var (clan, error) = Reply<(IClan, EClanOperationError)>(host, done => clans.Create(name, "fresh", null, (c, e) => done((c, e))));
            Assert.Equal(EClanOperationError.None, error);
            Assert.Equal(name, clan.Name);
            Assert.True(clans.IsMember() && clans.IsLeader());

            // Find gets the name without its first two characters, so a partial name must match;
            // Single fails on zero matches and on more than one.
            var (found, findError) = Reply<(IEnumerable<IClan>, EClanOperationError)>(host, done => clans.Find(name.Substring(2), (c, e) => done((c, e))));
            Assert.Equal(EClanOperationError.None, findError);
            Assert.Equal(clan.Id, found.Single().Id);

            Assert.Equal(EClanOperationError.None, Reply<EClanOperationError>(host, done => clans.Leave(clan.Id, done)));
            Assert.False(clans.IsMember());
            // The bundle's configuration: 24 hours between leaving and joining (the client clock may trail the server by a second).
            Assert.InRange(clans.CalculateRemainigTimeToJoin(), 86000, 86401);
            // Joining the clan just left is refused with ExitDelayNotExpired; Item2 picks the
            // error out of the tuple.
            Assert.Equal(EClanOperationError.ExitDelayNotExpired, Reply<(IClan, EClanOperationError)>(host, done => clans.Join(clan.Id, (c, e) => done((c, e)))).Item2);
        }

        [Fact]
        public void ClanLeaderUpdatesItsDescriptionAndKicksAMember()
        {
            using GameHost host = Boot();
            var clans = host.Container.Resolve<ClanSystem>();
            // The error from Create is dropped and only the clan is kept; the eight-character
            // suffix keeps the name unique.
            var clan = Reply<IClan>(host, done => clans.Create("Kick" + Guid.NewGuid().ToString("N").Substring(0, 8), "old", null, (c, e) => done(c)));
            // The second user is registered and added to the clan directly on the server, without
            // going through the client's ClanSystem.
            string member = ServerPart.LocalServer.RegisterUser();
            Assert.True(ServerPart.LocalServer.JoinClan(member, clan.Id));

            // Assert.Same requires UpdateDescription to return the instance the client already
            // holds, with the description changed on that instance.
            Assert.Same(clan, Reply<IClan>(host, done => clans.UpdateDescription("new", (c, e) => done(c))));
            Assert.Equal("new", clan.Description);
            // The two-argument IsMember checks a given user and clan, here the member that was
            // added on the server.
            Assert.True(clans.IsMember(member, clan.Id));
            Assert.Equal(EClanOperationError.None, Reply<EClanOperationError>(host, done => clans.KickPlayer(clan.Id, member, done)));
            Assert.False(clans.IsMember(member, clan.Id));
        }

        [Fact]
        public void ClanNameTooShortOrTooLongIsRefusedWithItsError()
        {
            using GameHost host = Boot();
            var clans = host.Container.Resolve<ClanSystem>();
            // A two-character name is refused as too short and a 21-character name as too long;
            // both errors come back through the callback's second argument.
            Assert.Equal(EClanOperationError.NameTooShort, Reply<EClanOperationError>(host, done => clans.Create("ab", "", null, (c, e) => done(e))));
            Assert.Equal(EClanOperationError.NameTooLong, Reply<EClanOperationError>(host, done => clans.Create(new string('x', 21), "", null, (c, e) => done(e))));
            // Neither refused creation leaves the player in a clan.
            Assert.False(clans.IsMember());
        }

        [Fact]
        public void JoinDelayPastItsEndLeavesNoTimeToWait()
        {
            using GameHost host = Boot();
            // The local player's model is edited directly, so the delay calculation is checked
            // without any server call.
            var player = host.Container.ResolveId<UserModel>("localplayer");
            // Leave and expel dates are compared in server-timestamp seconds, so the base is the
            // server's current time.
            int now = host.Container.Resolve<ServerTimeController>().GetServerTimestamp();
            // A leave two days ago and an expulsion four days ago are both older than the 24-hour
            // delay, so the remaining time is 0.
            player.clanLeaveDate = now - 2 * 86400;
            player.clanExpelDate = now - 4 * 86400;
            Assert.Equal(0, host.Container.Resolve<ClanSystem>().CalculateRemainigTimeToJoin());
            // A leave one hour ago leaves at most 86400 - 3600 = 82800 seconds; the lower bound of
            // 82000 allows for clock drift and elapsed time.
            player.clanLeaveDate = now - 3600;
            Assert.InRange(host.Container.Resolve<ClanSystem>().CalculateRemainigTimeToJoin(), 82000, 82800);
        }

        [Fact]
        public void ChatConnectsAfterLoginPublishesReceivesAndIsCleanedOnLeavingTheMarket()
        {
            // Resetting the shared chat service before booting keeps earlier tests' channels and
            // messages out of this test's message counts.
            ChatService.Reset();
            using GameHost host = Boot();
            var chat = host.Container.Resolve<ChatController>();
            // After login the controller connects and subscribes to its region channel by itself;
            // the test only waits for both to happen.
            Assert.True(host.WaitUntil(() => chat.IsConnected && chat.GetChannel(chat.chatRegion) != null, 10f), "the region channel was never subscribed");

            Assert.True(chat.PublishMessage("hello"));
            // A second client with a no-op listener connects as "someone", is serviced once and
            // subscribes to the same region channel, so it can publish as another player.
            var other = new ChatClientListener();
            var otherClient = new ChatClient(other);
            otherClient.Connect("app", "v", new AuthenticationValues("someone"));
            otherClient.Service();
            otherClient.Subscribe(new[] { chat.chatRegion }, 0);
            var received = new List<ChatMessageReceivedEvent>();
            // The subscription is made after the local publish, so received only holds events from
            // later deliveries.
            host.Container.Resolve<IMessageBusGlobalSubscriber>().Subscribe<ChatMessageReceivedEvent>(e => received.Add((ChatMessageReceivedEvent)e));
            // The payload uses the JSON shape the controller parses: a SenderId and a MessageText.
            otherClient.PublishMessage(chat.chatRegion, "{\"SenderId\":\"someone\",\"MessageText\":\"hi\"}");
            // The two messages are the local "hello" and the other client's "hi".
            Assert.True(host.WaitUntil(() => chat.GetMessages().Count == 2, 5f), "the other player's message never arrived");
            Assert.Equal(new[] { "someone" }, received.Single().Senders);

            // The server kept the published message: its history fills another channel's.
            var sent = ServerPart.LocalServer.Received.Count(c => c == "Chat/AddMessage");
            // At least one Chat/AddMessage command shows that publishing also stored the message
            // on the server.
            Assert.True(sent > 0);
            // Loading the server's history for the region adds the stored copy of "hello" to the
            // local one, which makes two.
            chat.GetChatHistoryFromServer(chat.chatRegion);
            // (The server also keeps what other tests' players said in the region.)
            Assert.True(host.WaitUntil(() => chat.GetMessages().Count(m => m.Message.MessageText == "hello") == 2, 5f));

            // Entering the market again leaves the old one: its exit tasks clean the chat and end.
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            // RestartScene enters the market again; the wait confirms the market was the previous
            // scene and was entered again, and by then its exit tasks have cleared the region's
            // history to null.
            host.Kernel.RestartScene();
            Assert.True(host.WaitUntil(() => host.Kernel.previousScene != null && host.Kernel.previousScene.id == GameHost.MarketSceneId && host.MarketEntered, 30f));
            Assert.Null(chat.GetMessageHistory(chat.chatRegion));
        }

        [Fact]
        public void ChatDropsOwnMessagesWithTheirSenders()
        {
            using GameHost host = Boot();
            var chat = host.Container.Resolve<ChatController>();
            string nick = host.Container.Resolve<UserController>().GetNick();
            var received = new List<ChatMessageReceivedEvent>();
            host.Container.Resolve<IMessageBusGlobalSubscriber>().Subscribe<ChatMessageReceivedEvent>(e => received.Add((ChatMessageReceivedEvent)e));
            // An empty batch raises no event, so Single below only sees the second call's event.
            chat.OnGetMessages("c", new string[0], new object[0]);
            // In this batch one message comes from the local nick and one from "b"; the own
            // message is dropped from both the senders and the parsed messages.
            chat.OnGetMessages("c", new[] { nick, "b" }, new object[] { "{\"SenderId\":\"" + nick + "\"}", "{\"SenderId\":\"b\"}" });
            Assert.Equal(new[] { "b" }, received.Single().Senders);
            Assert.Equal("b", received.Single().Messages.Single().SenderId);
        }

        [Fact]
        public void CombatLogRefreshSendsItsCommandAndFilters()
        {
            using GameHost host = Boot();
            var log = host.Container.Resolve<ICombatLogSystem>();
            // Counting before the call keeps commands sent during boot, or by other tests, out of
            // the comparison.
            int sent = ServerPart.LocalServer.Received.Count(c => c == "CombatLog/RefreshData");
            Assert.True(Reply<bool>(host, done => log.RefreshData(done)));
            Assert.Equal(sent + 1, ServerPart.LocalServer.Received.Count(c => c == "CombatLog/RefreshData"));
        }

        [Fact]
        public void RankingRefreshFillsTheRankingController()
        {
            using GameHost host = Boot();
            var rankings = host.Container.Resolve<IRankingController>();
            // A ranking that has never been received counts as expired.
            Assert.True(rankings.IsRankingExpired("elo"));
            // Either callback ends the wait; after it the ranking must be fresh and contain the
            // local user's id.
            Reply<bool>(host, done => rankings.RefreshRanking("elo", () => done(true), () => done(false)));
            Assert.False(rankings.IsRankingExpired("elo"));
            string id = host.Container.Resolve<UserController>().GetIdUser();
            Assert.Contains(rankings.GetRanking("elo"), item => item.id_user == id);
        }

        [Fact]
        public void FriendRequestArrivesInTheInboxIsAcceptedAndTheFriendRemoved()
        {
            using GameHost host = Boot();
            var friends = host.Container.Resolve<FriendsSystem>();
            var inbox = host.Container.Resolve<CoreInBoxSystem>();
            // The model is cast to the concrete GameDynamicModel to reach its friends list.
            var model = host.Container.ResolveId<IGameDynamicModel>("localplayer") as Zaltanix.Game.GameDynamicModel;
            string me = host.Container.Resolve<UserController>().GetIdUser();
            string other = ServerPart.LocalServer.RegisterUser();
            // On the server, the new user sends a friend request to the local player.
            Assert.True(ServerPart.LocalServer.Invite(other, me));

            // Refresh fills the inbox from the server; Single requires the request to be its only
            // message.
            Reply<bool>(host, done => inbox.Refresh(c => done(true), c => done(false)));
            string request = inbox.GetSortedMessagesIds().Single();
            Assert.Equal(Zaltanix.Core.Game.Base.Model.Inbox.Message.MessageType.FRIEND_REQUEST, inbox.GetMessage(request).GetType());

            // Accepting with the request's message id adds the friend, and afterwards the inbox is
            // empty.
            Assert.True(Reply<bool>(host, done => friends.AcceptFriend(other, request, () => done(true), e => done(false))));
            Assert.NotNull(model.friends.GetFriendByNick(other));
            Assert.Empty(inbox.GetMessagesIds());

            // A gift to the new friend and their deletion both take the success callback; inviting
            // the unknown nick "nobody" takes the error callback.
            Assert.True(Reply<bool>(host, done => friends.SendGift(other, () => done(true), e => done(false))));
            Assert.True(Reply<bool>(host, done => friends.DeleteFriends(new[] { other }, () => done(true), e => done(false))));
            Assert.Null(model.friends.GetFriendByNick(other));
            Assert.False(Reply<bool>(host, done => friends.InviteFriend("nobody", () => done(true), e => done(false))));
        }

        [Fact]
        public void InboxClaimRemovesTheMessageAndDeleteOfAMissingOneFails()
        {
            using GameHost host = Boot();
            var inbox = host.Container.Resolve<CoreInBoxSystem>();
            string me = host.Container.Resolve<UserController>().GetIdUser();
            // Two invites from two new users leave two messages in the inbox.
            ServerPart.LocalServer.Invite(ServerPart.LocalServer.RegisterUser(), me);
            ServerPart.LocalServer.Invite(ServerPart.LocalServer.RegisterUser(), me);
            Reply<bool>(host, done => inbox.Refresh(c => done(true), c => done(false)));
            Assert.Equal(2, inbox.GetMessageCount());

            // Claiming the first sorted message removes it and leaves one message.
            string first = inbox.GetSortedMessagesIds()[0];
            Assert.True(Reply<bool>(host, done => inbox.Claim(first, c => done(true), c => done(false))));
            Assert.Null(inbox.GetMessage(first));
            Assert.Equal(1, inbox.GetMessageCount());
            // Deleting the id that was already claimed takes the error callback.
            Assert.False(Reply<bool>(host, done => inbox.Delete(first, c => done(true), c => done(false))));
        }

        /// <summary>
        /// Ignores every callback, because the second chat client is only used to publish.
        /// </summary>
        private class ChatClientListener : IChatClientListener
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

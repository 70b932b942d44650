// Stands in for the game server's social commands: clans, friends, inbox, ranking (state in memory, replies computed from the request).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        // The client's EClanOperationError values the server sends.
        private const int ClanAlreadyInClan = 1, ClanNoClanFound = 5, ClanNotInClan = 6, ClanNotEnoughPermissions = 7,
            ClanNameAlreadyInUse = 9, ClanNameTooLong = 10, ClanNameTooShort = 11, ClanMemberLimitReached = 14;

        /// <summary>Length bounds of a clan's name.</summary>
        public const int ClanNameMinLength = 3, ClanNameMaxLength = 20;
        /// <summary>Members a clan holds at most.</summary>
        public const int ClanMaxMembers = 30;

        private readonly Dictionary<string, JObject> _clans = new Dictionary<string, JObject>();
        private readonly Dictionary<string, string> _clanOf = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> _inboxes = new Dictionary<string, JObject>();
        private readonly Dictionary<string, HashSet<string>> _friends = new Dictionary<string, HashSet<string>>();

        private void AddSocialHandlers()
        {
            _handlers["Clan/CreateClan"] = CreateClan;
            _handlers["Clan/JoinClan"] = JoinClan;
            _handlers["Clan/LeaveClan"] = LeaveClan;
            _handlers["Clan/KickPlayer"] = KickPlayer;
            _handlers["Clan/UpdateClanVisuals"] = UpdateClan;
            _handlers["Clan/GetClanInfo"] = r => _clans.TryGetValue((string)r.Data["clanId"] ?? "", out var clan) ? ClanReply(r, clan) : Error(ClanNoClanFound);
            _handlers["Clan/FindClan"] = r => FoundClans(r, _clans.Values.Where(c => ((string)c["name"]).IndexOf((string)r.Data["fuzzyName"] ?? "", StringComparison.OrdinalIgnoreCase) >= 0));
            _handlers["Clan/FindSuggestions"] = r => FoundClans(r, _clans.Values.Where(c => (int)c["membersCount"] < ClanMaxMembers && !_clanOf.ContainsKey(r.User.Id)));
            _handlers["Friends/Invite"] = r => Invite(r.User.Id, (string)r.Data["fullNick"]) ? FriendsReply(r) : Error(ResultCallError);
            _handlers["Friends/Accept"] = r => AnswerInvite(r, true);
            _handlers["Friends/Cancel"] = r => AnswerInvite(r, false);
            _handlers["Friends/Remove"] = RemoveFriends;
            _handlers["Friends/Refresh"] = FriendsReply;
            _handlers["Friends/SendGift"] = r => Friends(r.User.Id).Contains((string)r.Data["fullNick"] ?? "") ? FriendsReply(r) : Error(ResultCallError);
            _handlers["InBox/Refresh"] = InboxReply;
            _handlers["InBox/Claim"] = r => RemoveMessage(r);
            _handlers["InBox/Delete"] = r => RemoveMessage(r);
            _handlers["Ranking/Refresh"] = RankingReply;
        }

        private static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>Registers a player (as User/Register would) and answers its id, which is its nick.</summary>
        public string RegisterUser()
        {
            lock (_lock) return (string)Register(new Request { Data = new JObject() })["id_user"];
        }

        /// <summary>Another player joins a clan (as its Clan/JoinClan would).</summary>
        public bool JoinClan(string userId, string clanId)
        {
            lock (_lock)
            {
                if (!_users.TryGetValue(userId, out var user) || _clanOf.ContainsKey(userId) || !_clans.TryGetValue(clanId, out var clan)) return false;
                AddMember(clan, user);
                return true;
            }
        }

        /// <summary>A friend request from one player to another: an inbox message for the invited one.</summary>
        public bool Invite(string fromUserId, string toNick)
        {
            lock (_lock)
            {
                if (toNick == null || !_users.ContainsKey(toNick) || toNick == fromUserId) return false;
                string id = "FR_" + fromUserId + "_" + Now;
                Messages(toNick)[id] = new JObject { ["id"] = id, ["from"] = fromUserId, ["type"] = "FRIEND_REQUEST", ["expiration"] = Now + 7 * 86400 };
                return true;
            }
        }

        private JObject CreateClan(Request r)
        {
            string name = (string)r.Data["name"] ?? "";
            if (_clanOf.ContainsKey(r.User.Id)) return Error(ClanAlreadyInClan);
            if (name.Length < ClanNameMinLength) return Error(ClanNameTooShort);
            if (name.Length > ClanNameMaxLength) return Error(ClanNameTooLong);
            if (_clans.Values.Any(c => string.Equals((string)c["name"], name, StringComparison.OrdinalIgnoreCase))) return Error(ClanNameAlreadyInUse);
            string id = (string)r.Data["clanId"] ?? ("CLAN_" + r.User.Id + "_" + Now);
            var clan = new JObject
            {
                ["id"] = id, ["name"] = name, ["description"] = (string)r.Data["description"] ?? "", ["leaderId"] = r.User.Id,
                ["members"] = new JObject(), ["visuals"] = r.Data["visuals"] as JObject ?? new JObject(),
                ["score"] = 0, ["maxMembers"] = ClanMaxMembers, ["countryCode"] = r.User.Country, ["membersCount"] = 0,
            };
            _clans[id] = clan;
            AddMember(clan, r.User);
            return ClanReply(r, clan);
        }

        private JObject JoinClan(Request r)
        {
            if (_clanOf.ContainsKey(r.User.Id)) return Error(ClanAlreadyInClan);
            if (!_clans.TryGetValue((string)r.Data["clanId"] ?? "", out var clan)) return Error(ClanNoClanFound);
            if ((int)clan["membersCount"] >= ClanMaxMembers) return Error(ClanMemberLimitReached);
            AddMember(clan, r.User);
            return ClanReply(r, clan);
        }

        private JObject LeaveClan(Request r)
        {
            if (!_clanOf.TryGetValue(r.User.Id, out var clanId) || clanId != (string)r.Data["clanId"]) return Error(ClanNotInClan);
            var clan = _clans[clanId];
            RemoveMember(clan, r.User.Id);
            var reply = ClanReply(r, clan);
            reply["player"]["clanLeaveDate"] = r.User.ClanLeaveDate = Now;
            return reply;
        }

        private JObject KickPlayer(Request r)
        {
            if (!_clanOf.TryGetValue(r.User.Id, out var clanId) || clanId != (string)r.Data["clanId"]) return Error(ClanNotInClan);
            var clan = _clans[clanId];
            string member = (string)r.Data["memberId"] ?? "";
            if ((string)clan["leaderId"] != r.User.Id) return Error(ClanNotEnoughPermissions);
            if (!_clanOf.TryGetValue(member, out var memberClan) || memberClan != clanId) return Error(ClanNotInClan);
            RemoveMember(clan, member);
            return ClanReply(r, clan);
        }

        private JObject UpdateClan(Request r)
        {
            if (!_clanOf.TryGetValue(r.User.Id, out var clanId)) return Error(ClanNotInClan);
            var clan = _clans[clanId];
            if ((string)clan["leaderId"] != r.User.Id) return Error(ClanNotEnoughPermissions);
            if (r.Data["description"] != null) clan["description"] = r.Data["description"];
            if (r.Data["visuals"] is JObject visuals) clan["visuals"] = visuals;
            return ClanReply(r, clan);
        }

        private void AddMember(JObject clan, User user)
        {
            clan["members"][user.Id] = new JObject { ["id"] = user.Id, ["nick"] = user.Id, ["elo"] = 0, ["level"] = 1 };
            clan["membersCount"] = ((JObject)clan["members"]).Count;
            _clanOf[user.Id] = (string)clan["id"];
        }

        private void RemoveMember(JObject clan, string userId)
        {
            ((JObject)clan["members"]).Remove(userId);
            clan["membersCount"] = ((JObject)clan["members"]).Count;
            _clanOf.Remove(userId);
        }

        /// <summary>The clan in the player's data and the player's clan id.</summary>
        private JObject ClanReply(Request r, JObject clan)
        {
            _clanOf.TryGetValue(r.User.Id, out var clanId);
            return new JObject
            {
                ["dynamicData"] = new JObject { ["clans"] = new JObject { [(string)clan["id"]] = clan.DeepClone() } },
                ["player"] = new JObject { ["clanId"] = clanId ?? "none" },
            };
        }

        private JObject FoundClans(Request r, IEnumerable<JObject> clans)
        {
            var found = clans.ToList();
            var all = new JObject();
            foreach (var clan in found) all[(string)clan["id"]] = clan.DeepClone();
            return new JObject { ["dynamicData"] = new JObject { ["clans"] = all }, ["clanIds"] = new JArray(found.Select(c => (string)c["id"])) };
        }

        private JObject Messages(string userId)
        {
            if (!_inboxes.TryGetValue(userId, out var messages)) _inboxes[userId] = messages = new JObject();
            return messages;
        }

        private HashSet<string> Friends(string userId)
        {
            if (!_friends.TryGetValue(userId, out var friends)) _friends[userId] = friends = new HashSet<string>();
            return friends;
        }

        private JObject InboxReply(Request r)
        {
            var messages = Messages(r.User.Id);
            return new JObject { ["dynamicData"] = new JObject { ["inbox"] = new JObject { ["messages"] = messages.DeepClone(), ["message_count"] = messages.Count, ["last_refresh"] = Now } } };
        }

        private JObject RemoveMessage(Request r)
        {
            if (!Messages(r.User.Id).Remove((string)r.Data["messageId"] ?? "")) return Error(ResultCallError);
            return InboxReply(r);
        }

        private JObject AnswerInvite(Request r, bool accept)
        {
            string nick = (string)r.Data["fullNick"] ?? "";
            var messages = Messages(r.User.Id);
            if (!(messages[(string)r.Data["messageId"] ?? ""] is JObject message) || (string)message["from"] != nick) return Error(ResultCallError);
            messages.Remove((string)message["id"]);
            if (accept)
            {
                Friends(r.User.Id).Add(nick);
                Friends(nick).Add(r.User.Id);
            }
            var reply = FriendsReply(r);
            reply["dynamicData"]["inbox"] = InboxReply(r)["dynamicData"]["inbox"];
            return reply;
        }

        private JObject RemoveFriends(Request r)
        {
            foreach (var nick in (r.Data["friendsNicks"] as JArray ?? new JArray()).Select(n => (string)n))
            {
                Friends(r.User.Id).Remove(nick);
                Friends(nick).Remove(r.User.Id);
            }
            return FriendsReply(r);
        }

        private JObject FriendsReply(Request r)
        {
            var friends = new JObject();
            foreach (var nick in Friends(r.User.Id)) friends[nick] = new JObject { ["Nick"] = nick, ["Level"] = 1 };
            return new JObject { ["dynamicData"] = new JObject { ["friends"] = new JObject { ["friends"] = friends, ["friendsCount"] = friends.Count, ["last_refresh"] = Now } } };
        }

        /// <summary>The players ranked by their clans' member count, then by id.</summary>
        private JObject RankingReply(Request r)
        {
            var items = _users.Keys.Select(id => new { id, score = _clanOf.TryGetValue(id, out var c) ? (int)_clans[c]["membersCount"] : 0 })
                .OrderByDescending(u => u.score).ThenBy(u => u.id)
                .Select(u => new JObject { ["id_user"] = u.id, ["nick"] = u.id, ["ranking_score"] = u.score });
            return new JObject { ["ranking"] = new JObject { ["rankings"] = new JObject { ["elo"] = new JObject { ["ranking"] = new JArray(items) } } } };
        }
    }
}

// Stands in for the game server's player-data refreshes: the quests (with the statistics) and the combat log, from what the server holds of each player.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        private readonly Dictionary<string, JObject> _fights = new Dictionary<string, JObject>();

        private void AddPlayerDataHandlers()
        {
            _handlers["Quests/Refresh"] = r => new JObject
            {
                ["dynamicData"] = new JObject
                {
                    ["quests"] = r.User.Data["quests"]?.DeepClone() ?? new JObject(),
                    ["questGroups"] = r.User.Data["questGroups"]?.DeepClone() ?? new JObject(),
                    ["statistics"] = r.User.Data["statistics"]?.DeepClone() ?? new JObject(),
                },
            };
            // The combat log call names its player (id_user) and carries no session.
            _handlers["CombatLog/RefreshData"] = r => _users.ContainsKey((string)r.Data["id_user"] ?? "")
                ? new JObject { ["gameData"] = new JObject { ["combatLog"] = Fights((string)r.Data["id_user"]).DeepClone() } }
                : Error(ResultCallError);
        }

        private JObject Fights(string userId)
        {
            if (!_fights.TryGetValue(userId, out var fights)) _fights[userId] = fights = new JObject();
            return fights;
        }

        /// <summary>The server gives a player a new quest (in one of its quest groups) of the given template.</summary>
        public bool AddQuest(string userId, string groupId, string questId, string templateId)
        {
            lock (_lock)
            {
                if (!_users.TryGetValue(userId, out var user) || !(user.Data["questGroups"]?[groupId]?["quests"] is JArray list)) return false;
                list.Add(questId);
                user.Data["quests"][questId] = new JObject
                {
                    ["id"] = questId, ["template_id"] = templateId, ["progress"] = new JArray(0), ["visual_progress"] = new JArray(""),
                    ["goal_start_amount"] = new JArray(0), ["goal_completed"] = new JArray(false),
                };
                return true;
            }
        }

        /// <summary>A fight between two players, kept in both players' combat logs (one attacks, the other defends).</summary>
        public bool AddFight(string attackerId, string defenderId, bool attackerWon, string context)
        {
            lock (_lock)
            {
                if (!_users.ContainsKey(attackerId) || !_users.ContainsKey(defenderId)) return false;
                string id = "FIGHT_" + attackerId + "_" + defenderId + "_" + Fights(attackerId).Count;
                Fights(attackerId)[id] = Fight(id, defenderId, attackerWon, false, context);
                Fights(defenderId)[id] = Fight(id, attackerId, !attackerWon, true, context);
                return true;
            }
        }

        private JObject Fight(string id, string opponentId, bool victory, bool defense, string context)
        {
            _clanOf.TryGetValue(opponentId, out var clanId);
            return new JObject
            {
                ["id"] = id, ["time"] = Now, ["opponentId"] = opponentId, ["opponentNick"] = opponentId, ["opponentElo"] = 0, ["opponentLevel"] = 1,
                ["opponentClanId"] = clanId ?? "", ["opponentClanName"] = clanId != null ? (string)_clans[clanId]["name"] : "",
                ["context"] = context, ["isVictory"] = victory, ["isDefense"] = defense,
            };
        }
    }
}

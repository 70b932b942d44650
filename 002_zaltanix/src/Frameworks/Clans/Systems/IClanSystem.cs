/*
 * Every action method takes an onServerReply callback and returns a bool straight away. The
 * outcome arrives later through the callback, with an EClanOperationError that is None when the
 * operation succeeded. The query methods take no callback and answer at once.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Frameworks.Clans.Model;

namespace Zaltanix.Frameworks.Clans.Systems
{
    /// <summary>
    /// Clan actions (through the server) and queries on the local player's clan.
    /// </summary>
    public interface IClanSystem
    {
        /// <summary>
        /// Create takes its visuals as an IDictionary, while UpdateDetails and UpdateVisuals
        /// require a concrete Dictionary.
        /// </summary>
        bool Create(string name, string description, IDictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        /// <summary>
        /// Find and FindSuggestions reply with a sequence of clans rather than a single clan.
        /// </summary>
        bool Find(string fuzzyName, Action<IEnumerable<IClan>, EClanOperationError> onServerReply);
        bool FindSuggestions(Action<IEnumerable<IClan>, EClanOperationError> onServerReply);
        bool GetClan(string clanId, Action<IClan, EClanOperationError> onServerReply);
        bool Join(string clanId, Action<IClan, EClanOperationError> onServerReply);
        /// <summary>
        /// Leave and KickPlayer reply with only the error code, with no clan.
        /// </summary>
        bool Leave(string clanId, Action<EClanOperationError> onServerReply);
        bool KickPlayer(string clanId, string userId, Action<EClanOperationError> onServerReply);
        bool UpdateDetails(string description, Dictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        bool UpdateDescription(string description, Action<IClan, EClanOperationError> onServerReply);
        bool UpdateVisuals(Dictionary<string, string> visuals, Action<IClan, EClanOperationError> onServerReply);
        /// <summary>
        /// Checks whether the local player may kick members.
        /// </summary>
        bool CanKickPlayers();
        bool IsMember();
        /// <summary>
        /// The parameterless overloads answer for the local player, and these overloads answer for
        /// the given member and clan.
        /// </summary>
        bool IsMember(string memberId, string clanId);
        bool IsLeader();
        bool IsLeader(string memberId, string clanId);
        bool CanJoin();
        bool CanCreate();
        int CalculateRemainigTimeToJoin();
        void RefreshWarehouses();
    }
}

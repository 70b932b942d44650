/*
 * Fills the shared dynamic model base with this game's model types and adds clan and combat-log
 * dictionaries behind the two container interfaces. Clans and CombatLogEntries list the ids.
 * GetClan and GetCombatLogEntry return the entry for an id, or the type's default when the id is
 * unknown.
 */
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.friends;

namespace Zaltanix.Game
{
    public class GameDynamicModel : zaltanix.corebase.GameDynamicModel<PlayerDynamicModel, CharacterDynamicModel, ItemDynamicModel, zaltanix.buildings.BuildingDynamicModel, InventoryDynamicModel, ProgressDynamicModel, QuestDynamicModel, QuestGroupDynamicModel, StatisticsDynamicModel, InBoxModel, SaleDynamicModel, IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>, Zaltanix.Frameworks.Clans.Model.IClansContainer, Zaltanix.Frameworks.CombatLog.Model.ICombatLogContainer
    {
        /// <summary>
        /// Never replaced, so anything holding this dictionary, or a clan in it, keeps seeing
        /// updates.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.Clans.Model.ClanDynamicModel> _clans = new System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.Clans.Model.ClanDynamicModel>();

        /// <summary>
        /// The clans the server sent, by id (the clans' warehouse is filled from them). A clan
        /// already held is updated in place, so the Clan wrapping it sees the new data.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace)]
        public System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.Clans.Model.ClanDynamicModel> clans
        {
            get { return _clans; }
            // Replace makes Json.NET build a new dictionary and pass it to this setter instead of
            // filling the one the getter returns. The value must not be null. Clans missing from
            // it are kept: holding a and b and receiving b and c updates b, adds c and leaves a.
            set
            {
                foreach (var pair in value)
                {
                    Zaltanix.Frameworks.Clans.Model.ClanDynamicModel held;
                    if (!_clans.TryGetValue(pair.Key, out held))
                    {
                        _clans[pair.Key] = pair.Value;
                        continue;
                    }
                    // Fields are copied onto the held object so existing references to it stay
                    // valid.
                    held.id = pair.Value.id;
                    held.name = pair.Value.name;
                    held.description = pair.Value.description;
                    held.leaderId = pair.Value.leaderId;
                    held.visuals = pair.Value.visuals;
                    held.score = pair.Value.score;
                    held.maxMembers = pair.Value.maxMembers;
                    held.countryCode = pair.Value.countryCode;
                    held.membersCount = pair.Value.membersCount;
                    // Clearing first drops members the server no longer sends, while the held
                    // members dictionary itself stays the same.
                    held.members.Clear();
                    foreach (var member in pair.Value.members) held.members[member.Key] = member.Value;
                }
            }
        }

        public System.Collections.Generic.IEnumerable<string> Clans => _clans.Keys;

        public Zaltanix.Frameworks.Clans.Model.ClanDynamicModel GetClan(string clanId)
        {
            Zaltanix.Frameworks.Clans.Model.ClanDynamicModel clan;
            // TryGetValue leaves clan at its default when the id is unknown.
            _clans.TryGetValue(clanId, out clan);
            return clan;
        }

        /// <summary>The player's fights the server sent (the combat log's warehouse is filled from them), by id.</summary>
        public System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.CombatLog.Model.CombatLogEntryDynamicModel> combatLog =
            new System.Collections.Generic.Dictionary<string, Zaltanix.Frameworks.CombatLog.Model.CombatLogEntryDynamicModel>();

        public System.Collections.Generic.IEnumerable<string> CombatLogEntries => combatLog.Keys;

        public Zaltanix.Frameworks.CombatLog.Model.CombatLogEntryDynamicModel GetCombatLogEntry(string entryId)
        {
            Zaltanix.Frameworks.CombatLog.Model.CombatLogEntryDynamicModel entry;
            combatLog.TryGetValue(entryId, out entry);
            return entry;
        }
    }
}

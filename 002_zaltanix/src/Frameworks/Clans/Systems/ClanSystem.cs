/*
 * Runs the local player's clan operations, such as creating, searching, fetching, joining,
 * leaving, kicking and editing details, and answers questions about the player's membership and
 * leadership. Each action first checks local rules against the user model, the characters
 * warehouse and the static configuration. If a rule fails, the action invokes its callback with
 * the error at once and returns false without contacting the server. Otherwise it fills a call
 * object from its factory, sends it and returns true; the real outcome arrives later through the
 * callback. On a successful reply, every action calls RefreshWarehouses so that clan models
 * delivered into the dynamic model become registered IClan objects before they are looked up. Most
 * actions then stamp the clan in an expiring cache that GetClan consults to skip the server.
 */
namespace Zaltanix.Frameworks.Clans.Systems
{
    using System.Collections.Generic;
    using System.Linq;
    using Zenject;
    using Zaltanix.Frameworks.Clans.Model;
    using Zaltanix.Kernel.Collections;
    using Zaltanix.Core.Game.Base.Warehouses;
    using Zaltanix.Frameworks.Clans.Calls;
    using Zaltanix.Core.Analytics;
    using Zaltanix.Frameworks.Clans.Events;

    /// <summary>
    /// Zenject fills the injected fields and then calls Initialize through IInitializable. Every
    /// action assumes injection and Initialize have both finished.
    /// </summary>
    public class ClanSystem : IClanSystem, IInitializable
    {
        /// <summary>
        /// Both this field and the dynamic model below resolve under the "localplayer" binding id.
        /// As a result, membership, resource, cooldown and clan-id checks all read the local
        /// player's own data.
        /// </summary>
        [Inject(Id = "localplayer")]
        private zaltanix.corebase.user.UserModel _userModel;
        [Inject(Id = "localplayer")]
        private zaltanix.corebase.IGameDynamicModel _gameDynamicModel;
        [Inject]
        private zaltanix.corebase.GameSettings _gameSettings;
        /// <summary>
        /// Supplies the server clock for cache expiry and for the rejoin countdown in
        /// CalculateRemainigTimeToJoin.
        /// </summary>
        [Inject]
        private zaltanix.coreserver.controllers.ServerTimeController _serverTime;
        [Inject]
        private zaltanix.corebase.user.UserController _userController;
        /// <summary>
        /// Searched with the key "MAIN_PLAYER-" plus the user id, which is how HasLevelToCreate
        /// finds the player's character.
        /// </summary>
        [Inject]
        private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        [Inject]
        private zaltanix.corebase.IGameStaticModel _gameStaticModel;
        /// <summary>
        /// Read only by GenerateClanId, to stamp new clan ids with the server timestamp.
        /// </summary>
        [Inject]
        private zaltanix.coreserver.controllers.ServerTimeController _timeController;
        /// <summary>
        /// Every clan lookup in this class goes through this warehouse. RefreshWarehouses is the
        /// only method here that registers clans in it, so a clan is invisible to the checks until
        /// a refresh has wrapped its model.
        /// </summary>
        [Inject]
        private IWarehouse<IClan> _clansWarehouse;
        [Inject]
        private ClanFactory _clanFactory;
        [Inject]
        private CallCreateClan.Factory _callCreateClanFactory;
        [Inject]
        private CallJoinClan.Factory _callJoinClanFactory;
        [Inject]
        private CallFindClan.Factory _callFindClanFactory;
        [Inject]
        private CallFindClanSuggestions.Factory _callFindClanSuggestionsFactory;
        [Inject]
        private CallGetClanInfo.Factory _callGetClanInfoFactory;
        [Inject]
        private CallKickPlayerFromClan.Factory _callKickPlayerFromClanFactory;
        [Inject]
        private CallLeaveClan.Factory _callLeaveClanFactory;
        [Inject]
        private CallUpdateClanDetails.Factory _callUpdateClanDetailsFactory;
        /// <summary>
        /// Join and Leave publish their events here only after the server confirms the change.
        /// </summary>
        [Inject]
        private Kernel.IMessageBusGlobalSubscriber _messageBus;
        [Inject]
        private zaltanix.core.game.chat.ChatController _chatController;
        /// <summary>
        /// ClanChannelSuffix is joined with a clan id to name that clan's chat channel. Join and
        /// Leave must build the same string so that unsubscribing matches the earlier subscription.
        /// </summary>
        [Inject]
        private zaltanix.core.game.chat.ChatSettings _chatSettings;

        // Internal.
        private ExpirablePartialUniqueList<IClan> _cachedClanInfo;
        /// <summary>
        /// Receives one design event for each successful operation and one error event for each
        /// failure, including failures caught locally before any server call.
        /// </summary>
        [Inject]
        private IAnalyticsProvider _analyticsProvider;

        #region Lifecycle events

        /// <summary>
        /// Until this runs, the cache is null. RefreshClanCache and IsCachedDataValid would then
        /// throw a NullReferenceException, so GetClan and every success handler depend on it.
        /// </summary>
        public void Initialize()
        {
            // Cache entries age against the server clock. An entry counts as expired once
            // CLANS_CACHE_EXPIRATION_TIME has passed since its last SetAsUpdated.
            _cachedClanInfo = new ExpirablePartialUniqueList<IClan>(_serverTime, _gameSettings.CLANS_CACHE_EXPIRATION_TIME);
        }

        #endregion

        #region Actions

        /// <summary>
        /// The local checks run in a fixed order: membership, then resources, then level. The first
        /// one that fails sets the error, so a member who also lacks resources gets AlreadyInClan.
        /// A true result only means the request was sent.
        /// </summary>
        public bool Create(string name, string description, IDictionary<string, string> visuals, System.Action<IClan, EClanOperationError> onServerReply)
        {
            if (IsMember())
            {
                var error = EClanOperationError.AlreadyInClan;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);
                return false;
            }

            if (!HasResourcesToCreate())
            {
                var error = EClanOperationError.NotEnoughResources;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);
                return false;
            }

            if (!HasLevelToCreate())
            {
                var error = EClanOperationError.NotEnoughLevel;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);
                return false;
            }

            // The id is created on the client rather than read from the reply. This lets the
            // success handler find the new clan in the warehouse under a known key.
            var clanId = GenerateClanId();
            var call = _callCreateClanFactory.Create();
            call.ClanId = clanId;
            call.ClanName = name;
            call.ClanDescription = description;
            call.ClanVisuals = visuals;
            call.Call((a) =>
            {
                // The refresh must come before Find. The new clan exists only as a model in the
                // dynamic model until RefreshWarehouses wraps and registers it.
                RefreshWarehouses();
                var clan = _clansWarehouse.Find(clanId);
                // The entry is marked complete, so a GetClan call right after creation is answered
                // from the cache with no second request.
                RefreshClanCache(clan, true);
                SendClanCreatedAnalytic(name);
                onServerReply(clan, EClanOperationError.None);
            },
            (reply) =>
            {
                // The server's numeric error code is cast straight to the enum, so server codes
                // and enum values must share their numbering.
                var error = (EClanOperationError)reply.errorCode;
                SendClanCreateErrorAnalytic(name, error);
                onServerReply(null, error);
            });
            return true;
        }

        /// <summary>
        /// There are no local preconditions, so this always returns true. Every outcome, including
        /// failure, arrives through the callback.
        /// </summary>
        public bool Find(string fuzzyName, System.Action<IEnumerable<IClan>, EClanOperationError> onServerReply)
        {
            var call = _callFindClanFactory.Create();
            call.FuzzyName = fuzzyName;
            call.Call((reply) =>
            {
                RefreshWarehouses();
                // If the reply is not a CallFindClan or has no id list, the callback still
                // receives an empty list, not null. Only the error path passes null.
                var callFindClan = reply as CallFindClan;

                var clans = new List<IClan>();
                if (callFindClan != null && callFindClan.clanIds != null)
                {
                    foreach (var clanId in callFindClan.clanIds)
                    {
                        // An id that has no registered clan, even after the refresh, is dropped
                        // without an error. The list can therefore be shorter than the server's
                        // result.
                        var clan = _clansWarehouse.Find(clanId);
                        if (clan != null)
                        {
                            clans.Add(clan);
                        }
                    }
                }

                // Search results are marked partial. A later GetClan for one of them will still
                // ask the server for full data instead of using the cache.
                RefreshClansCache(clans, false);
                SendFindClanAnalytic(fuzzyName);
                onServerReply(clans, EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendFindClanErrorAnalytic(fuzzyName, error);
                onServerReply(null, error);
            });
            return true;
        }

        /// <summary>
        /// Works like Find but takes no search term. Each suggested clan is resolved through the
        /// warehouse and cached as partial.
        /// </summary>
        public bool FindSuggestions(System.Action<IEnumerable<IClan>, EClanOperationError> onServerReply)
        {
            var call = _callFindClanSuggestionsFactory.Create();
            call.Call((reply) =>
            {
                RefreshWarehouses();
                var callFindClanSuggestions = reply as CallFindClanSuggestions;

                var clans = new List<IClan>();
                if (callFindClanSuggestions != null && callFindClanSuggestions.clanIds != null)
                {
                    foreach (var clanId in callFindClanSuggestions.clanIds)
                    {
                        var clan = _clansWarehouse.Find(clanId);
                        if (clan != null)
                        {
                            clans.Add(clan);
                        }
                    }

                    // Because this call sits inside the null check, nothing is cached when no id
                    // list came back. The callback then gets an empty list.
                    RefreshClansCache(clans, false);
                }

                SendFindClanSuggestionsAnalytic();
                onServerReply(clans, EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendFindClanSuggestionsErrorAnalytic(error);
                onServerReply(null, error);
            });
            return true;
        }

        /// <summary>
        /// Tries the cache first. Returns true on a cache hit and also when a request was sent;
        /// missing clans are reported only through the callback.
        /// </summary>
        public bool GetClan(string clanId, System.Action<IClan, EClanOperationError> onServerReply)
        {
            var clan = _clansWarehouse.Find(clanId);
            // A cache hit needs three things: the clan is registered, its cache entry exists and
            // is unexpired, and the entry is complete. A clan seen only through Find or
            // FindSuggestions fails this test and is fetched again.
            if (clan != null && IsCachedDataValid(clan))
            {
                SendGetClanInfoAnalytic(clanId);
                onServerReply(clan, EClanOperationError.None);
                return true;
            }

            var call = _callGetClanInfoFactory.Create();
            call.ClanId = clanId;
            call.Call((reply) =>
            {
                RefreshWarehouses();
                // Since there might be 2 calls to the server, this warehouse could have been updated already by the other call.
                clan = _clansWarehouse.Find(clanId);
                // A successful reply can still leave the clan unregistered. That case is reported
                // as NoClanFound, not as success.
                if (clan == null)
                {
                    SendGetClanInfoErrorAnalytic(clanId, EClanOperationError.NoClanFound);
                    onServerReply(null, EClanOperationError.NoClanFound);
                    return;
                }

                // Marking the entry complete here is what lets the next GetClan within the expiry
                // window skip the server.
                RefreshClanCache(clan, true);
                SendGetClanInfoAnalytic(clanId);
                onServerReply(clan, EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendGetClanInfoErrorAnalytic(clanId, error);
                onServerReply(null, error);
            });
            return true;
        }

        /// <summary>
        /// Checks the same local rules as CanJoin, but also reports failures to the callback and to
        /// analytics.
        /// </summary>
        public bool Join(string clanId, System.Action<IClan, EClanOperationError> onServerReply)
        {
            if (IsMember())
            {
                var error = EClanOperationError.AlreadyInClan;
                SendJoinClanErrorAnalytic(clanId, error);
                onServerReply(null, error);
                return false;
            }

            // Any positive number of remaining seconds blocks joining. For example, 1 second left
            // still returns ExitDelayNotExpired without a server call.
            var remainingTimeToJoin = CalculateRemainigTimeToJoin();
            if (remainingTimeToJoin > 0)
            {
                var error = EClanOperationError.ExitDelayNotExpired;
                SendJoinClanErrorAnalytic(clanId, error);
                onServerReply(null, error);
                return false;
            }

            var call = _callJoinClanFactory.Create();
            call.ClanId = clanId;
            call.Call((reply) =>
            {
                RefreshWarehouses();

                var clan = _clansWarehouse.Find(clanId);
                if (clan == null)
                {
                    SendJoinClanErrorAnalytic(clanId, EClanOperationError.NoClanFound);
                    onServerReply(null, EClanOperationError.NoClanFound);
                    return;
                }

                // Caching the clan as complete before chat setup and the event means listeners
                // already see full clan data in the warehouse.
                RefreshClanCache(clan, true);

                // Subscribe to chat channel.
                var channelSuffix = _chatSettings.ClanChannelSuffix + clanId;
                // The channel history is requested before subscribing. The subscription keeps at
                // most max_history_messages messages from the static configuration.
                _chatController.GetChatHistoryFromServer(channelSuffix);
                var config = _gameStaticModel.GetConfiguration();
                _chatController.SubscribeToChannel(channelSuffix, config.max_history_messages);

                // The event is sent after the warehouse, cache and chat are all updated, so
                // handlers can query the joined clan right away.
                _messageBus.Notify(new ClanMemberJoinEvent(clanId));

                SendJoinClanAnalytic(clanId);
                onServerReply(clan, EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendJoinClanErrorAnalytic(clanId, error);
                onServerReply(null, error);
            });
            return true;
        }

        /// <summary>
        /// The membership check reads the clan id stored in the user model, not the clanId
        /// argument. The argument is only sent to the server and used to name the chat channel.
        /// </summary>
        public bool Leave(string clanId, System.Action<EClanOperationError> onServerReply)
        {
            if (!IsMember())
            {
                var error = EClanOperationError.NotInClan;
                SendLeaveClanErrorAnalytic(clanId, error);
                onServerReply(error);
                return false;
            }

            var call = _callLeaveClanFactory.Create();
            call.ClanId = clanId;
            call.Call((reply) =>
            {
                RefreshWarehouses();

                var channelSuffix = _chatSettings.ClanChannelSuffix + clanId;
                var config = _gameStaticModel.GetConfiguration();
                // Removes the subscription that Join created, using a channel name built the same
                // way: suffix plus clan id.
                _chatController.UnsubscribeToChannel(channelSuffix);

                // Leave does not touch the cache. Listeners to this event may still find the old
                // clan entry in the warehouse and cache.
                _messageBus.Notify(new ClanMemberLeaveEvent(clanId));

                SendLeaveClanAnalytic(clanId);
                onServerReply(EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendLeaveClanErrorAnalytic(clanId, error);
                onServerReply(error);
            });
            return true;
        }

        /// <summary>
        /// Two local gates run first: the caller must be a member, and then must pass
        /// CanKickPlayers. Each failure has its own error code.
        /// </summary>
        public bool KickPlayer(string clanId, string userId, System.Action<EClanOperationError> onServerReply)
        {
            if (!IsMember())
            {
                var error = EClanOperationError.NotInClan;
                SendKickPlayerErrorAnalytic(clanId, userId, error);
                onServerReply(error);
                return false;
            }

            if (!CanKickPlayers())
            {
                var error = EClanOperationError.NotEnoughPermissions;
                SendKickPlayerErrorAnalytic(clanId, userId, error);
                onServerReply(error);
                return false;
            }

            var call = _callKickPlayerFromClanFactory.Create();
            call.ClanId = clanId;
            call.MemberId = userId;
            call.Call((reply) =>
            {
                RefreshWarehouses();
                var clan = _clansWarehouse.Find(clanId);
                // The affected clan is stored as complete again after the kick, which restarts its
                // expiry time.
                RefreshClanCache(clan, true);
                SendKickPlayerAnalytic(clanId, userId);
                onServerReply(EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendKickPlayerErrorAnalytic(clanId, userId, error);
                onServerReply(error);
            });

            return true;
        }

        /// <summary>
        /// Only the clan leader may edit. The clan is found through the user model's clan id, since
        /// no clan id is passed in.
        /// </summary>
        public bool UpdateDetails(string description, Dictionary<string, string> visuals, System.Action<IClan, EClanOperationError> onServerReply)
        {
            if (!IsMember())
            {
                var error = EClanOperationError.NotInClan;
                SendUpdateDetailsErrorAnalytic(error);
                onServerReply(null, error);
                return false;
            }

            if (!IsLeader())
            {
                var error = EClanOperationError.NotEnoughPermissions;
                SendUpdateDetailsErrorAnalytic(error);
                onServerReply(null, error);
                return false;
            }

            var call = _callUpdateClanDetailsFactory.Create();
            // A null or empty description is left unset on the call, and the same applies to null
            // visuals. This is how UpdateDescription and UpdateVisuals send only one of the two
            // fields.
            if (!string.IsNullOrEmpty(description))
            {
                call.Description = description;
            }
            if (visuals != null)
            {
                call.Visuals = visuals;
            }

            call.Call((reply) =>
            {
                RefreshWarehouses();
                // The clan is read again from the user model after the refresh. The edited clan is
                // therefore always the one the local player belongs to.
                var clanId = _userModel.clanId;
                var clan = _clansWarehouse.Find(clanId);
                RefreshClanCache(clan, true);
                SendUpdateDetailsAnalytic();
                onServerReply(clan, EClanOperationError.None);
            },
            (reply) =>
            {
                var error = (EClanOperationError)reply.errorCode;
                SendUpdateDetailsErrorAnalytic(error);
                onServerReply(null, error);
            });
            return true;
        }

        public bool UpdateDescription(string description, System.Action<IClan, EClanOperationError> onServerReply)
        {
            return UpdateDetails(description, null, onServerReply);
        }

        public bool UpdateVisuals(Dictionary<string, string> visuals, System.Action<IClan, EClanOperationError> onServerReply)
        {
            // Passes string.Empty so the description is not set, leaving visuals as the only field
            // on the call.
            return UpdateDetails(string.Empty, visuals, onServerReply);
        }

        #endregion

        #region Inquiries

        /// <summary>
        /// Kicking is allowed only for the leader. IsLeader already performs the membership check,
        /// so the first check here is repeated.
        /// </summary>
        public bool CanKickPlayers()
        {
            if (!IsMember())
            {
                return false;
            }

            if (!IsLeader())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Three cases mean "no clan": a null clan id, an empty one, or the literal "none". Any
        /// other id still needs the clan to be registered and to list the user among its members. A
        /// stale clan id therefore returns false.
        /// </summary>
        public bool IsMember()
        {
            if (string.IsNullOrEmpty(_userModel.clanId))
            {
                return false;
            }

            if (_userModel.clanId == "none")
            {
                return false;
            }

            return IsMember(_userModel.id_user, _userModel.clanId);
        }

        /// <summary>
        /// Scans the member list in order and returns on the first match. An unregistered clan id
        /// gives false.
        /// </summary>
        public bool IsMember(string memberId, string clanId)
        {
            var clan = _clansWarehouse.Find(clanId);
            if (clan == null)
            {
                return false;
            }

            foreach (var clanMember in clan.Members)
            {
                if (clanMember.Id == memberId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the local user id with the Id of the clan's Leader object. The overload below
        /// compares against LeaderId instead.
        /// </summary>
        public bool IsLeader()
        {
            if (!IsMember())
            {
                return false;
            }

            var clan = _clansWarehouse.Find(_userModel.clanId);
            if (clan == null)
            {
                return false;
            }

            if (clan.Leader.Id != _userModel.id_user)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works for any member and clan. It first requires membership, then checks that the clan's
        /// LeaderId equals memberId.
        /// </summary>
        public bool IsLeader(string memberId, string clanId)
        {
            if (!IsMember(memberId, clanId))
            {
                return false;
            }

            var clan = _clansWarehouse.Find(clanId);
            if (clan == null)
            {
                return false;
            }

            if (clan.LeaderId != memberId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same rules as Join, without callbacks or analytics. Useful for enabling or
        /// disabling a join button.
        /// </summary>
        public bool CanJoin()
        {
            if (IsMember())
            {
                return false;
            }

            var remainingTimeToJoin = CalculateRemainigTimeToJoin();
            if (remainingTimeToJoin > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same three checks as Create, in the same order, with no side effects.
        /// </summary>
        public bool CanCreate()
        {
            if (IsMember())
            {
                return false;
            }

            if (!HasResourcesToCreate())
            {
                return false;
            }

            if (!HasLevelToCreate())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Two cooldowns apply, one after leaving and one after being expelled. Their configured
        /// hours are turned into seconds and added to the stored dates. The method returns
        /// whichever time remaining is larger, or 0 once both are over. Example: join minimum 24 h,
        /// left at 1000, now 50000 gives 1000 + 86400 - 50000 = 37400. Expel minimum 12 h, expelled
        /// at 0, gives 43200 - 50000 = -6800. The result is 37400.
        /// </summary>
        public int CalculateRemainigTimeToJoin()
        {
            var configuration = _gameStaticModel.GetConfiguration();

            var expelMinSeconds = configuration.clan_expel_min_hours * 3600;
            var joinMinSeconds = configuration.clan_join_min_hours * 3600;
            var nextAvailableJoinDate = _userModel.clanLeaveDate + joinMinSeconds;
            var nextAvailableSelfMemberDate = _userModel.clanExpelDate + expelMinSeconds;

            var timeUntilNextAvailableJoinDate = nextAvailableJoinDate - _serverTime.GetServerTimestamp();
            var timeUntilNextAvailableSelfMemberDate = nextAvailableSelfMemberDate - _serverTime.GetServerTimestamp();
            if (timeUntilNextAvailableJoinDate <= 0 && timeUntilNextAvailableSelfMemberDate <= 0)
            {
                return 0;
            }

            if (timeUntilNextAvailableJoinDate > timeUntilNextAvailableSelfMemberDate)
            {
                return timeUntilNextAvailableJoinDate;
            }

            if (timeUntilNextAvailableSelfMemberDate > timeUntilNextAvailableJoinDate)
            {
                return timeUntilNextAvailableSelfMemberDate;
            }

            return 0;
        }

        #endregion

        #region Private methods

        private bool HasResourcesToCreate()
        {
            var configuration = _gameStaticModel.GetConfiguration();

            // When no resource is configured, clan creation costs nothing and the check passes.
            var resourceId = configuration.clan_creation_resource;
            if (string.IsNullOrEmpty(resourceId))
            {
                return true;
            }

            var resourceAmount = configuration.clan_creation_resource_amount;
            // Looks up the configured resource by id in the user's resource collection and
            // compares its current value with the required amount; an equal amount is enough.
            var currentAmount = _userModel.resources[resourceId].Value;
            return currentAmount >= resourceAmount;
        }

        private bool HasLevelToCreate()
        {
            var configuration = _gameStaticModel.GetConfiguration();

            // The main character's level is compared with clan_creation_min_level. Reaching the
            // minimum exactly is enough.
            var character = _charactersWarehouse.Find($"MAIN_PLAYER-{_userController.GetIdUser()}");
            var minLevel = configuration.clan_creation_min_level;
            return character.Level >= minLevel;
        }

        private string GenerateClanId()
        {
            // Example: user "u42" at server timestamp 1000 gets "CLAN_u42_1000". Two creations by
            // the same user within one timestamp would produce the same id.
            return $"CLAN_{_userModel.id_user}_{_timeController.GetServerTimestamp()}";
        }

        /// <summary>
        /// Public so other code can sync the warehouse as well. It does nothing unless the dynamic
        /// model implements IClansContainer. Only clans missing from the warehouse are wrapped
        /// through the factory and registered; existing entries are never replaced.
        /// </summary>
        public void RefreshWarehouses()
        {
            var clansContainer = _gameDynamicModel as IClansContainer;
            if (clansContainer != null)
            {
                foreach (var clanId in clansContainer.Clans)
                {
                    var clan = _clansWarehouse.Find(clanId);
                    if (clan == null)
                    {
                        var clanModel = clansContainer.GetClan(clanId);
                        if (clanModel != null)
                        {
                            clan = _clanFactory.Create();
                            clan.AssociateWith(clanModel);
                            _clansWarehouse.Register(clanId, clan);
                        }
                    }
                }

                // Called once after the loop, even when the loop registered nothing new.
                _clansWarehouse.ResolvePending();
            }
        }

        private void RefreshClansCache(IEnumerable<IClan> clans, bool asComplete)
        {
            foreach(var clan in clans)
            {
                RefreshClanCache(clan, asComplete);
            }
        }

        /// <summary>
        /// The entry is added only when absent, which keeps the list unique. Its timestamp is then
        /// reset. Finally it is marked complete or partial, so a later search result turns a
        /// complete entry into a partial one.
        /// </summary>
        private void RefreshClanCache(IClan clan, bool asComplete)
        {
            if (!_cachedClanInfo.Contains(clan))
            {
                _cachedClanInfo.Add(clan);
            }

            _cachedClanInfo.SetAsUpdated(clan);
            if (asComplete)
            {
                _cachedClanInfo.SetAsComplete(clan);
            }
            else
            {
                _cachedClanInfo.SetAsPartial(clan);
            }
        }

        private bool IsCachedDataValid(IClan clan)
        {
            // Missing or expired entries are invalid no matter whether they are complete.
            if (!_cachedClanInfo.Contains(clan) || _cachedClanInfo.IsExpired(clan))
            {
                return false;
            }

            return _cachedClanInfo.IsComplete(clan);
        }

        private void SendClanCreatedAnalytic(string name)
        {
            // All success design events share the category pair Clan / Operations.
            var category = new [] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_CREATION", new Dictionary<string, string>() { { "name", name } }, category);
            _analyticsProvider.SendEvent(designEvent);

            var configuration = _gameStaticModel.GetConfiguration();
            var resourceId = configuration.clan_creation_resource;
            var resourceAmount = configuration.clan_creation_resource_amount;
            // The configured creation cost is reported as a spent resource only when it is
            // positive. The configured amount is reported, not a measured deduction.
            if (resourceAmount > 0)
            {
                var resourceEvent = new ResourceEvent(ResourceEvent.EType.Substraction, "Clan Operations", "Creation", resourceAmount, resourceId);
                _analyticsProvider.SendEvent(resourceEvent);
            }
        }

        private void SendClanCreateErrorAnalytic(string name, EClanOperationError error)
        {
            // Name-validation failures and permission failures are logged at Warning. Everything
            // else stays at Error. Example: NameTooShort is a Warning, NotEnoughResources is an
            // Error.
            var clanNameErrors = new List<EClanOperationError>
            {
                EClanOperationError.InvalidName,
                EClanOperationError.NameAlreadyInUse,
                EClanOperationError.NameTooLong,
                EClanOperationError.NameTooShort,
                EClanOperationError.NameLengthUnknownError,
                EClanOperationError.NameUnknownError
            };

            var severity = ErrorEvent.ESeverity.Error;
            if (clanNameErrors.Contains(error) || error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Warning;
            }

            var errorEvent = new ErrorEvent("CLAN_CREATION_FAILED", severity, ("Failed to create clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendFindClanAnalytic(string fuzzyName)
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_FIND", new Dictionary<string, string>() { { "name", fuzzyName } }, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendFindClanErrorAnalytic(string name, EClanOperationError error)
        {
            var errorEvent = new ErrorEvent("CLAN_FIND_FAILED", ErrorEvent.ESeverity.Error, ("Failed to find clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendFindClanSuggestionsAnalytic()
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_FIND_SUGGESTIONS", null, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendFindClanSuggestionsErrorAnalytic(EClanOperationError error)
        {
            var errorEvent = new ErrorEvent("CLAN_FIND_SUGGESTIONS_FAILED", ErrorEvent.ESeverity.Error, ("Failed to find clan suggestions with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendGetClanInfoAnalytic(string clanId)
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_GET_INFO", new Dictionary<string, string>() { { "clanId", clanId } }, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendGetClanInfoErrorAnalytic(string clanId, EClanOperationError error)
        {
            var errorEvent = new ErrorEvent("CLAN_GET_INFO_FAILED", ErrorEvent.ESeverity.Error, ("Failed to get info of a clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }
        
        private void SendJoinClanAnalytic(string clanId)
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_JOIN", new Dictionary<string, string>() { { "clanId", clanId } }, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendJoinClanErrorAnalytic(string clanId, EClanOperationError error)
        {
            var severity = ErrorEvent.ESeverity.Error;
            // The same name errors plus NotEnoughPermissions drop to Notification here. Errors
            // such as ExitDelayNotExpired or AlreadyInClan stay at Error.
            if (error == EClanOperationError.InvalidName ||
                error == EClanOperationError.NameAlreadyInUse ||
                error == EClanOperationError.NameTooLong ||
                error == EClanOperationError.NameTooShort ||
                error == EClanOperationError.NameLengthUnknownError ||
                error == EClanOperationError.NameUnknownError ||
                error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Notification;
            }

            var errorEvent = new ErrorEvent("CLAN_JOIN_FAILED", severity, ("Failed to join a clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendLeaveClanAnalytic(string clanId)
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_LEAVE", new Dictionary<string, string>() { { "clanId", clanId } }, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendLeaveClanErrorAnalytic(string clanId, EClanOperationError error)
        {
            var errorEvent = new ErrorEvent("CLAN_LEAVE_FAILED", ErrorEvent.ESeverity.Error, ("Failed to leave a clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendKickPlayerAnalytic(string clanId, string userId)
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_KICK_PLAYER", new Dictionary<string, string>() { { "clanId", clanId }, { "userId", userId } }, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendKickPlayerErrorAnalytic(string clanId, string userId, EClanOperationError error)
        {
            var severity = ErrorEvent.ESeverity.Error;
            // Only a permission failure is lowered to Notification. A failure such as NotInClan
            // stays at Error.
            if (error == EClanOperationError.NotEnoughPermissions)
            {
                severity = ErrorEvent.ESeverity.Notification;
            }

            var errorEvent = new ErrorEvent("CLAN_KICK_PLAYER_FAILED", severity, ("Failed to kick player from a clan with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        private void SendUpdateDetailsAnalytic()
        {
            var category = new[] { "Clan", "Operations" };
            DesignEvent designEvent = new DesignEvent("CLAN_UPDATE_DETAILS", null, category);
            _analyticsProvider.SendEvent(designEvent);
        }

        private void SendUpdateDetailsErrorAnalytic(EClanOperationError error)
        {
            var errorEvent = new ErrorEvent("CLAN_UPDATE_DETAILS_FAILED", ErrorEvent.ESeverity.Error, ("Failed to update clan details with error " + error));
            _analyticsProvider.SendEvent(errorEvent);
        }

        /// <summary>
        /// Turns an error into an upper-case token. Any value without a case, for example
        /// NameTooLong, becomes "UNKNOWN_ERROR".
        /// </summary>
        private static string FromErrorToString(EClanOperationError error)
        {
            switch (error)
            {
                case EClanOperationError.AlreadyInClan:
                    return "ALREADY_IN_CLAN";
                case EClanOperationError.ExitDelayNotExpired:
                    return "EXIT_DELAY_NOT_EXPIRED";
                case EClanOperationError.InvalidName:
                    return "INVALID_NAME";
                case EClanOperationError.MemberLimitReached:
                    return "MEMBER_LIMIT_REACHED";
                case EClanOperationError.NameAlreadyInUse:
                    return "NAME_ALREADY_IN_USE";
                case EClanOperationError.NoClanFound:
                    return "NO_CLAN_FOUND";
                case EClanOperationError.None:
                    return "NONE";
                case EClanOperationError.NotEnoughLevel:
                    return "NOT_ENOUGH_LEVEL";
                case EClanOperationError.NotEnoughPermissions:
                    return "NOT_ENOUGH_PERMISSIONS";
                case EClanOperationError.NotEnoughResources:
                    return "NOT_ENOUGH_RESOURCES";
                case EClanOperationError.NotInClan:
                    return "NOT_IN_CLAN";
                case EClanOperationError.ServerException:
                    return "SERVER_EXCEPTION";
                case EClanOperationError.ServerUnknownError:
                    return "SERVER_UNKOWN_ERROR";
                default:
                    break;
            }

            return "UNKNOWN_ERROR";
        }
    }

    #endregion

}

/*
 * Builds the server call that asks for the local player's combat log, carrying the user id and the
 * server time at the moment the call object is created.
 */
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Calls
{
    public class CallRefreshCombatLog : CallBase, IInitializable
    {
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public zaltanix.corebase.IGameDynamicModel gameData;
        [Inject] private ServerTimeController _timeController;

        public string UserId
        {
            set { AddParameter("id_user", value); }
        }

        public int Time
        {
            set { AddParameter("time", value); }
        }

        /// <summary>
        /// Zenject runs this after injection, so player and _timeController are already set; the
        /// property setters only append request parameters.
        /// </summary>
        [Inject]
        public void Initialize()
        {
            command = "CombatLog/RefreshData";

            UserId = player.id_user;
            Time = _timeController.GetServerTimestamp();
        }

        public class Factory : Factory<CallRefreshCombatLog>
        {
        }
    }
}

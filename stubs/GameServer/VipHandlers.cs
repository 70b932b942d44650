// Stands in for the game server's VIP gem commands: User/DroneKill draws the player's gem prize and keeps it; User/DroneClaim pays the kept prize into the player's gems and replies with the player.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        /// <summary>Gems a VIP's prize holds (0: the server has no gems to give).</summary>
        public int VipGemsPrize { get; set; } = 5;

        /// <summary>Each player's drawn prize not yet claimed.</summary>
        private readonly Dictionary<string, int> _vipPrizes = new Dictionary<string, int>();

        private void AddVipHandlers()
        {
            _handlers["User/DroneKill"] = r =>
            {
                _vipPrizes[r.User.Id] = VipGemsPrize;
                return new JObject { ["prizeGems"] = VipGemsPrize };
            };
            _handlers["User/DroneClaim"] = r =>
            {
                if (!_vipPrizes.TryGetValue(r.User.Id, out int gems) || gems <= 0) return Error(ResultCallError);
                _vipPrizes.Remove(r.User.Id);
                r.User.Resources["gems"] = ((int?)r.User.Resources["gems"] ?? 0) + gems;
                return new JObject { ["player"] = PlayerReply(r) };
            };
        }

        /// <summary>A player's amount of a resource, as the server holds it.</summary>
        public double UserResource(string userId, string resource)
        {
            lock (_lock) return _users.TryGetValue(userId, out User user) && user.Resources?[resource] != null ? (double)user.Resources[resource] : 0;
        }
    }
}

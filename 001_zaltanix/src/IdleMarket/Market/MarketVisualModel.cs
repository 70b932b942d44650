using System.Collections.Generic;
using UnityEngine;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Sits on each market prefab and tells the market where things are in it: the exit, the
    /// waiting zones, each zone's place (by zone id), the VIP walking paths, the general manager and
    /// the manager's notification.
    /// </summary>
    public class MarketVisualModel : MonoBehaviour
    {
        public Transform exit;
        public BoxCollider waitZone;
        public BoxCollider checkoutWaitZone;
        public Dictionary<string, Transform> zone2Transform = new Dictionary<string, Transform>();
        public Transform[] pointsVIPGems = new Transform[0];
        public Transform[] pointsVIPShops = new Transform[0];
        public Transform generalManager;
        public WorldNotificationAlert managerNotification;

        public void Init()
        {
            if (managerNotification != null)
            {
                managerNotification.Initialize();
            }
        }

        /// <summary>
        /// How many checkout desks this prefab has a place for (CHECKOUT1, CHECKOUT2, ...).
        /// </summary>
        public int GetMaxCashiers()
        {
            int count = 0;
            foreach (var pair in zone2Transform)
            {
                if (pair.Key.StartsWith("CHECKOUT") && pair.Value != null)
                {
                    count++;
                }
            }
            return count;
        }
    }
}

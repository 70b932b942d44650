using System;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Utils;

namespace Player
{
    /// <summary>
    /// Leftovers of the market scene: the VIP paths the market art holds (the points a VIP walks
    /// through, one path for a gems reward and one for a cash reward). Runs after MarketPart,
    /// whose art it completes.
    /// </summary>
    public class Leftovers2Part : HostPart
    {
        public override int Order { get { return 460; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            for (int level = 1; level <= 3; level++)
            {
                string path = ResourcesUtils.GenerateMarketPrefabPath(string.Empty, level);
                Func<UnityEngine.Object> art = Resources.registered[path];
                Resources.registered[path] = () => WithVipPaths((GameObject)art());
            }
        }

        private static GameObject WithVipPaths(GameObject art)
        {
            MarketVisualModel model = art.GetComponent<MarketVisualModel>();
            model.pointsVIPGems = new[] { VipPoint(art, "VipGems0", new Vector3(-3, 0, -4)), VipPoint(art, "VipGems1", new Vector3(0, 0, -2)) };
            model.pointsVIPShops = new[] { VipPoint(art, "VipShops0", new Vector3(-3, 0, -4)), VipPoint(art, "VipShops1", new Vector3(2, 0, 0)), VipPoint(art, "VipShops2", new Vector3(0, 0, -2)) };
            return art;
        }

        private static Transform VipPoint(GameObject art, string name, Vector3 position)
        {
            Transform point = new GameObject(name).transform;
            point.SetParent(art.transform, false);
            point.localPosition = position;
            return point;
        }
    }
}

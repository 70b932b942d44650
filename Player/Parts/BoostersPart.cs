using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Boosters.Bus;

namespace Player
{
    /// <summary>
    /// The market's boosters: the bus booster system in the market scene, which GameplaySystem
    /// inits with the market and ticks each frame (its offer timer).
    /// </summary>
    public class BoostersPart : HostPart
    {
        /// <summary>After the market part (the pool, the audio system).</summary>
        public override int Order { get { return 310; } }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            container.BindAllInterfacesAndSelf<BusBoosterSystem>().To<BusBoosterSystem>().AsSingle();
        }
    }
}

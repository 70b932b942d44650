using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Pool;

namespace Player
{
    /// <summary>
    /// The market: the scene's gameplay objects (the pool "gameplay" with its prefabs, the audio
    /// system). GameplaySystem, MarketSystem with its MarketView and Timer, and the market's enter
    /// tasks join here as their classes come into the build.
    /// </summary>
    public class MarketPart : HostPart
    {
        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var gameplay = new GameObject("Gameplay");
            gameplay.transform.SetParent(root, false);

            var audio = new GameObject("AudioSystem");
            audio.transform.SetParent(gameplay.transform, false);
            container.BindInstance(audio.AddComponent<AudioSystem>());

            var poolObject = new GameObject("GameplayPool");
            poolObject.transform.SetParent(gameplay.transform, false);
            GameObjectPool pool = poolObject.AddComponent<GameObjectPool>();
            container.Bind<GameObjectPool>().WithId("gameplay").FromInstance(pool);
        }
    }
}

/*
 * MonoBehaviour that holds a serialized gameplay system, an injected static model, the market
 * system and a market model field, and declares no methods.
 */
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketSimulation : MonoBehaviour
    {

        [SerializeField]
        private GameplaySystem _gameplaySystem;

        [Inject]
        private MarketGameStaticModel _gameStaticModel;

        private MarketModel _marketModel;

        [Inject]
        MarketSystem _marketSystem = null;
    }
}

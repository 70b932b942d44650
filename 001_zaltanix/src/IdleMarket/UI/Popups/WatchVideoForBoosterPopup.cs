using zaltanix.video;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Boosters.Bus;
using Zaltanix.IdleMarket.Boosters.Checkouts;
using Zaltanix.IdleMarket.UI.Buttons;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a video for a booster; PopupsSystem sets which booster before showing it. The watch
    /// button plays a video; a rewarded video starts the booster (the bus brings its shoppers, the
    /// checkouts are boosted), and the popup closes either way.
    /// </summary>
    public class WatchVideoForBoosterPopup : MarketPopup
    {
        [SerializeField] private MarketButton _watchButton;

        [Inject] private VideoAdSystem _videoAdSystem;
        [InjectOptional] private BusBoosterSystem _busBoosterSystem;
        [InjectOptional] private CheckoutsBoosterSystem _checkoutsBoosterSystem;

        public BoosterType BoosterType { get; private set; }

        public void SetBoosterType(BoosterType type)
        {
            BoosterType = type;
        }

        protected override void SubscribeToEventsInternal()
        {
            _watchButton.onClick.AddListener(OnWatchButtonClick);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _watchButton.onClick.RemoveListener(OnWatchButtonClick);
        }

        private void OnWatchButtonClick()
        {
            _videoAdSystem.ShowVideo("Booster_" + BoosterType, rewarded =>
            {
                if (rewarded)
                {
                    StartBooster();
                }
                Close();
            });
        }

        private void StartBooster()
        {
            switch (BoosterType)
            {
                case BoosterType.Bus:
                    _busBoosterSystem.SpawnBus(_busBoosterSystem.CalculateRandomRewardAmount());
                    break;
                case BoosterType.Checkouts:
                    _checkoutsBoosterSystem.Boost();
                    break;
            }
        }
    }
}

using UnityEngine;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.VIP;
using zaltanix.video;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a video for the VIP car's reward; PopupsSystem shows and hides it. Watching the
    /// video to its reward claims the car's reward.
    /// </summary>
    public class WatchVIPVideoPopup : MarketPopup
    {
        [SerializeField] private MarketButton _watchButton;

        [Inject] private VIPSystem _vipSystem;
        [Inject] private VideoAdSystem _videoAdSystem;

        public int CarId { get; private set; }

        public void SetCar(int carId)
        {
            CarId = carId;
        }

        protected override void SubscribeToEventsInternal()
        {
            _watchButton.onClick.AddListener(OnWatchButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _watchButton.onClick.RemoveListener(OnWatchButtonClicked);
        }

        private void OnWatchButtonClicked()
        {
            int carId = CarId;
            Close();
            _videoAdSystem.ShowVideo("VIP", rewarded =>
            {
                if (rewarded) _vipSystem.ClaimCarReward(carId);
            });
        }
    }
}

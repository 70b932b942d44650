/*
 * Bridges game events on the global message bus to the matching TutorialSystem handlers. The
 * constructor subscribes one handler per event type, and every event passes through
 * OnEventReceived, which drops the event when no tutorial is playing. MoneyAddedEvent is the one
 * subscription that skips that check, so its handler gets every money change. The instance has to
 * stay alive for its subscriptions to be set up, which the installer ensures by creating it at
 * startup.
 */
using System;
using Zaltanix.IdleMarket.Events;
using Zaltanix.Kernel;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialEvents
    {
        protected IMessageBusGlobalSubscriber MessageBus { get; private set; }
        protected TutorialSystem TutorialSystem { get; private set; }

        public TutorialEvents(IMessageBusGlobalSubscriber messageBus, TutorialSystem tutorialSystem)
        {
            this.MessageBus = messageBus;
            this.TutorialSystem = tutorialSystem;

            MessageBus.Subscribe<PeopleSpawnedFromCarEvent>(data => OnEventReceived<PeopleSpawnedFromCarEvent>(data, tutorialSystem.OnPeopleSpawnedFromCar));
            MessageBus.Subscribe<PeoplePayInCheckoutEvent>(data => OnEventReceived<PeoplePayInCheckoutEvent>(data, tutorialSystem.OnPeoplePayInCheckout));

            MessageBus.Subscribe<MenuOpentEvent>(data => OnEventReceived<MenuOpentEvent>(data, tutorialSystem.OnMenuOpent));
            MessageBus.Subscribe<MenuClosedEvent>(data => OnEventReceived<MenuClosedEvent>(data, tutorialSystem.OnMenuClosed));

            MessageBus.Subscribe<ProductUpgradedEvent>(data => OnEventReceived<ProductUpgradedEvent>(data, tutorialSystem.OnProductUpgraded));
            MessageBus.Subscribe<ParkingUpgradedEvent>(data => OnEventReceived<ParkingUpgradedEvent>(data, tutorialSystem.OnParkingUpgraded));
            MessageBus.Subscribe<ParkingMarketingUpgradedEvent>(data => OnEventReceived<ParkingMarketingUpgradedEvent>(data, tutorialSystem.OnParkingMarketingUpgraded));
            MessageBus.Subscribe<HireEmployeeEvent>(data => OnEventReceived<HireEmployeeEvent>(data, tutorialSystem.OnEmployeeHire));

            MessageBus.Subscribe<MoneyVanClaimedEvent>(data => OnEventReceived<MoneyVanClaimedEvent>(data, tutorialSystem.OnMoneyVanClaimed));
            
            // The false argument turns off the active-tutorial check, so this handler runs even
            // when no tutorial is playing.
            MessageBus.Subscribe<MoneyAddedEvent>(data => OnEventReceived<MoneyAddedEvent>(data, tutorialSystem.OnMoneyAdded, false));

            MessageBus.Subscribe<ShopBuildEvent>(data => OnEventReceived<ShopBuildEvent>(data, tutorialSystem.OnShopBuild));
            
            MessageBus.Subscribe<PeopleBuyProductStartedEvent>(data => OnEventReceived<PeopleBuyProductStartedEvent>(data, tutorialSystem.OnPeopleStartsBuyingProduct));
            MessageBus.Subscribe<PeopleBuyProductFinishedEvent>(data => OnEventReceived<PeopleBuyProductFinishedEvent>(data, tutorialSystem.OnPeopleFinishesBuyingProduct));
            
            MessageBus.Subscribe<PeopleCheckoutStartedEvent>(data => OnEventReceived<PeopleCheckoutStartedEvent>(data, tutorialSystem.OnPeopleCheckoutStarted));
            MessageBus.Subscribe<PeopleCheckoutFinishedEvent>(data => OnEventReceived<PeopleCheckoutFinishedEvent>(data, tutorialSystem.OnPeopleCheckoutFinished));
        }

        /// <summary>
        /// Casts the bus event to the subscribed type and calls the handler. When
        /// sendOnlyToActiveTutorials is true and TutorialSystem.Controller reports no playing
        /// tutorial, the event is dropped.
        /// </summary>
        private void OnEventReceived<T>(IMessageBusEvent eventData, Action<T> action, bool sendOnlyToActiveTutorials = true) where T : IMessageBusEvent
        {
            // The cast holds because each subscription above passes the same T it subscribed with.
            var typedEvent = (T)eventData;

            if (sendOnlyToActiveTutorials && !TutorialSystem.Controller.IsPlayingAnyTutorial)
            {
                return;
            }

            action(typedEvent);
        }
    }
}

/*
 * Sends people waiting in MarketSystem's checkout queue to the registered desks and counts
 * cashiers from static and live generator models. PlacePeopleOnCheckouts drains the market queue:
 * each person goes to the open desk with the shortest queue or leaves the market angry. The three
 * counting methods scan desk ids CHECKOUT1 up to maxCashiers and differ in how they treat missing
 * ids and requirements.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Checkout
{
    public class CheckoutSystem : MonoBehaviour
    {
        [Inject]
        private MarketSystem _marketSystem;

        [Inject]
        private PeopleSystem _peopleSystem;

        [Inject]
        private MarketGameStaticModel _gameStaticModel;

        private List<CheckoutController> _controllers = new List<CheckoutController>();

        public void PlacePeopleOnCheckouts()
        {
            int peopleId;
            // The market queue returns -1 when empty, and each person's entry is removed whether
            // or not placement works, so the loop always moves forward.
            while ((peopleId = _marketSystem.GetNextCheckoutInQueue()) != -1)
            {
                var man = _peopleSystem.GetControllerFor(peopleId);

                if (!TryToPlace(man))
                {
                    // No desk could take the person, so they are dropped from the queue and leave
                    // the market angry.
                    _marketSystem.RemoveFirstCheckoutQueue();
                    man.ExitMarketAngry();
                    continue;
                }

                _marketSystem.RemoveFirstCheckoutQueue();
            }
        }

        private bool TryToPlace(PeopleController people)
        {
            CheckoutController selected = null;
            int shortest = int.MaxValue;
            foreach (var controller in _controllers)
            {
                var canPlace = controller.CanPlaceNew();

                var queue = controller.GetQueueSize();
                // The strict comparison means that on equal queue sizes the desk registered first
                // wins.
                if (canPlace && queue < shortest)
                {
                    shortest = queue;
                    selected = controller;
                }
            }

            if (selected != null)
            {
                selected.Place(people);
                return true;
            }

            return false;
        }

        public void AddCheckout(GeneratorControllerBase gen)
        {
            // The explicit cast throws InvalidCastException if a generator of another type is
            // passed.
            _controllers.Add((CheckoutController)gen);
        }

        public double GetCheckoutsClientPerMin()
        {
            double total = 0;
            foreach (var controller in _controllers)
            {
                total += controller.GetCurrentProduction();
            }

            return total;
        }

        public int GetCurrentMaxCashiers()
        {
            var total = 0;
            // Counting stops at the first missing static id, so a gap hides every desk after it.
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                var checkoutStatic = _gameStaticModel.GetGeneratorStaticModel($"CHECKOUT{i}");
                if (checkoutStatic == null)
                {
                    break;
                }

                var req = checkoutStatic.requirement;
                // A desk with no requirement counts at once; otherwise it counts only when the
                // generator it requires exists and has a level above 0.
                if (req == "none")
                {
                    total++;
                }
                else
                {
                    var checkout = _marketSystem.GetGeneratorModel(req);
                    if (checkout != null && checkout.level > 0)
                    {
                        total++;
                    }
                }
            }

            return total;
        }

        public GeneratorStaticModel GetFirstRequerimentForNextCheckout()
        {
            // Unlike GetCurrentMaxCashiers, this skips missing ids instead of stopping.
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                var checkoutStatic = _gameStaticModel.GetGeneratorStaticModel($"CHECKOUT{i}");
                if (checkoutStatic == null)
                {
                    continue;
                }

                var req = checkoutStatic.requirement;
                if (req == "none")
                {
                    continue;
                }

                var checkout = _marketSystem.GetGeneratorModel(req);
                // Returns the first desk whose required generator is missing or at level 0, or
                // null when every requirement is met.
                if (checkout == null || checkout.level == 0)
                {
                    return checkoutStatic;
                }
            }

            return null;
        }

        public int GetCurrentCountCashiers()
        {
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                // Counts consecutive built desks from CHECKOUT1; with desks 1 and 2 built and desk
                // 3 not, i is 3 and the result is 2.
                var checkoutModel = _marketSystem.GetGeneratorModel($"CHECKOUT{i}");
                if (checkoutModel == null || checkoutModel.level <= 0)
                {
                    return i - 1;
                }

            }

            // Reached only when every desk up to maxCashiers is built.
            return MarketConfigurationStaticModel.maxCashiers;
        }
    }
}

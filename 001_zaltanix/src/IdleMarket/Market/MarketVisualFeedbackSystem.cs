using DG.Tweening;
using UnityEngine;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Utils;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Shows the money a customer paid as a floating label where it was paid: a MoneyFeedback is
    /// taken from the gameplay pool, shown and hidden, and given back to the pool.
    /// </summary>
    public class MarketVisualFeedbackSystem : MonoBehaviour
    {
        private const string MONEY_FEEDBACK_PREFAB = "MoneyFeedback";

        [Inject(Id = "gameplay")] private GameObjectPool _gameplayPool;

        public void ShowMoneyFeedback(double amount, Vector3 point)
        {
            MoneyFeedback feedback = _gameplayPool.Provide<MoneyFeedback>(MONEY_FEEDBACK_PREFAB);
            if (feedback == null)
            {
                return;
            }

            feedback.ShowAndHide(amount, point).OnComplete(() => _gameplayPool.unloadObject(feedback.gameObject));
        }
    }
}

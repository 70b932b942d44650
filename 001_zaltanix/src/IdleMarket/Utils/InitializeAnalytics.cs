/*
 * On Zenject injection, the component calls Initialize on the supplied analytics provider and does
 * nothing else.
 */
using Zaltanix.Core.Analytics;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class InitializeAnalytics : MonoBehaviour
    {
        [Inject]
        private void OnInject(IAnalyticsProvider _analyticsController) => _analyticsController.Initialize();
    }
}

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Project asset that decides whether analytics are sent in editor and debug builds.
    /// </summary>
    [CreateAssetMenu(fileName = "AnalyticsSettings", menuName = "Zaltanix/Analytics Settings")]
    public class AnalyticsSettings : ScriptableObject
    {
        /// <summary>
        /// Only consulted in the editor or in debug builds; release builds always report analytics
        /// as enabled.
        /// </summary>
        [SerializeField] private bool _analyticsInDevelopmentEnabled;
        
        
        /// <summary>
        /// Test purchase analytics need to be disabled if we want to show test purchases as real purchases at Mixpanel.
        /// This boolean recognizes if they are enabled or not, so we send or not test purchase analytics.
        /// </summary>
        [SerializeField] private ObscuredBool _testPurchaseAnalyticsEnabled;

        public bool areAnalyticsEnabled
        {
            get
            {
                // Example: in the editor with the flag off this returns false; in a release player
                // it returns true whatever the flag says.
                if ((Application.isEditor || Debug.isDebugBuild) && !_analyticsInDevelopmentEnabled)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Follows the same rule as areAnalyticsEnabled, but reads the obscured flag for test
        /// purchases.
        /// </summary>
        public ObscuredBool areTestPurchaseAnalyticsEnabled {
            get
            {
                if ((Application.isEditor || Debug.isDebugBuild) && !_testPurchaseAnalyticsEnabled)
                {
                    return false;
                }

                return true;
            }
        }
        
    }
}

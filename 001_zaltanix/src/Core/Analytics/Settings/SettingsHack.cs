using UnityEngine;
using Zaltanix.Core.Analytics;

namespace Zaltanix.Analytics.Settings
{
    /// <summary>
    /// Scene object that, in the editor and debug builds, replaces the analytics settings the
    /// installer holds.
    /// </summary>
    public class SettingsHack : MonoBehaviour
    {
        public AnalyticsSettings analyticsSettings;
    }
}

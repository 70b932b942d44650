using UnityEngine;

namespace Zaltanix.Analytics.Settings
{
    /// <summary>
    /// Project asset with the AppsFlyer settings; the installer binds it as it is.
    /// </summary>
    [CreateAssetMenu(fileName = "AppsFlyerSettings", menuName = "Zaltanix/AppsFlyer Settings")]
    public class AppsFlyerSettings : ScriptableObject
    {
    }
}

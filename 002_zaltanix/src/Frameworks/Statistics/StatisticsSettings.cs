using UnityEngine;

namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>
    /// Collection of custom statistics that a certain project uses.
    /// This is a scriptable object since statistics are defined by the server but the client needs to know which ones exist.
    /// </summary>
    [CreateAssetMenu(fileName = "StatisticsSettings", menuName = "Zaltanix/Statistics Settings")]
    public class StatisticsSettings: ScriptableObject
    {
        /// <summary>
        /// Statistic ids that the server defines and the client must know about.
        /// </summary>
        public string[] keys;
    }
}

using UnityEngine;

namespace Zaltanix.IdleMarket.Selection
{
    public class SelectController : MonoBehaviour
    {
        public enum eType
        {
            ZONE,
            CHECKOUT,
            PARKING,
            OFFICE,
            NONE,
            INVALID
        }

        /// <summary>
        /// Kind of selectable object, set per instance in the inspector.
        /// </summary>
        public eType type;
    }
}

using System;
using UnityEngine;

namespace zaltanix.input
{
    /// <summary>
    /// Input filter: while a clickable object is set, only that object (and the ones that take no
    /// callback) receive touches; onTouchHandled / onTouchUnhandled report each touch.
    /// </summary>
    public class FilteredInputModule : MonoBehaviour
    {
        public string clickableObject;

        public string[] clickableWithoutCallbackObjects;

        public Action onTouchUnhandled;

        public Action onTouchHandled;

        public bool isFilterEnabled
        {
            get { return !string.IsNullOrEmpty(clickableObject) || clickableWithoutCallbackObjects != null; }
        }

        /// <summary>
        /// Whether a touch on the named object goes through, reporting it to the listeners.
        /// </summary>
        public bool Accept(string objectName)
        {
            if (!isFilterEnabled)
            {
                return true;
            }

            if (objectName == clickableObject)
            {
                if (onTouchHandled != null) onTouchHandled();
                return true;
            }

            if (clickableWithoutCallbackObjects != null && Array.IndexOf(clickableWithoutCallbackObjects, objectName) >= 0)
            {
                return true;
            }

            if (onTouchUnhandled != null) onTouchUnhandled();
            return false;
        }
    }
}

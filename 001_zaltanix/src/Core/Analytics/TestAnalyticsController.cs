/*
 * A MonoBehaviour whose public methods each send one hand-built sample event through the injected
 * IAnalyticsProvider. Each logs a line when SendEvent returns true. Start initializes the
 * provider, so the send methods are meant to be called after the component has started.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Analytics;
using Zaltanix.Core.Analytics.Events;
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Analytics
{
    public class TestAnalyticsController : MonoBehaviour
    {
        [Inject]
        public IAnalyticsProvider AnalyticsController { get; private set; }

        private void Start()
        {
            AnalyticsController.Initialize();
        }
        
        public void SendErrorEvent()
        {
            // Both providers here also return true when analytics are disabled, so this log line
            // alone does not show that the event was handled.
            if (AnalyticsController.SendEvent(new ErrorEvent("INF_EVENT", ErrorEvent.ESeverity.Debug, "This is an error example")))
            {
                Debug.Log("Error event sent");
            }
        }

        
        public void SendResourceEvent()
        {
            if (AnalyticsController.SendEvent(new ResourceEvent(ResourceEvent.EType.Source, "Weapons", "Sword of Fire", 100,  "gold")))
            {
                Debug.Log("Resource event sent");
            }
        }

        public void SendBusinessEvent()
        {
            if (AnalyticsController.SendEvent(new BusinessEvent("GEMS", "GEMS_PACK_100", 100.0f, "100", "gems", "RECEPIT_WHATEVER", null, null)))
            {
                Debug.Log("Business event sent");
            }
        }
        
        public void SendDesignEvent()
        {
            // The parameter keys reuse the category names listed below.
            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                {"CATEGORY_A","1" },
                {"CATEGORY_B","2" }
            };
            
            List<string> categories = new List<string>()
            {
                "CATEGORY_A","CATEGORY_B"
            };
            
            
            if (AnalyticsController.SendEvent(new DesignEvent("DESIGN", properties, categories, 10)))
            {
                Debug.Log("Design event sent");
            }
        }
    }
}

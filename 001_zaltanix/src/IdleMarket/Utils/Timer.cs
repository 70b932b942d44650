/*
 * Shows the market's elapsed time as short readable text in a TextMeshPro label, redrawing
 * whenever the message bus reports that a server second has elapsed. It relies on DisplayerBase:
 * Show stores the MarketModel and calls Refresh, and the subscription hooks attach and detach the
 * per-second handler.
 */
using System;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.SceneManagement;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Messaging;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class Timer : DisplayerBase<MarketModel>
    {
        #region Inspector
        
        [SerializeField] private TextMeshProUGUI _label;

        #endregion
        
        #region Query

        [Inject] protected IMessageBus MessageBus { get; private set; }

        #endregion

        #region Event Handling
        
        protected override void SubscribeToEventsInternal() 
        {
            MessageBus.Subscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }
        
        protected override void UnSubscribeToEventsInternal() 
        {
            MessageBus.UnSubscribe<zaltanix.coreserver.controllers.ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        #endregion

        #region DisplayerBase

        /// <summary>
        /// Nothing to build here, since Show calls Refresh right after this hook.
        /// </summary>
        protected override void ShowInternal(MarketModel element)
        {
            
        }

        public override void Refresh()
        {
            // Reads model, so Show must have run before the first second event arrives after
            // subscribing.
            _label.text = model.elapsedTime.ToShortReadableTime();
        }
        
        #endregion

        #region EventHandlers

        private void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            Refresh();
        }

        #endregion
    }
}

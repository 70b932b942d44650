using zaltanix.coreserver.controllers;
using Zaltanix.Messaging;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
    /// <summary>
    /// One tab of the office manager: a menu whose show and hide animations are the tab's own, and
    /// which is told each elapsed second while it is visible.
    /// </summary>
    public abstract class OfficeManagerTab : MarketMenu
    {
        public virtual Sequence ShowAnimated(float duration = 0.2f)
        {
            return base.ShowAnimatedInternal(duration);
        }

        public virtual Sequence HideAnimated(float duration = 0.2f)
        {
            return base.HideAnimatedInternal(duration);
        }

        protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            return ShowAnimated(duration);
        }

        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            return HideAnimated(duration);
        }

        protected override void SubscribeToEventsInternal()
        {
            MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        private void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            if (IsVisible) OnSecondElapsed();
        }

        protected virtual void OnSecondElapsed()
        {
        }
    }
}

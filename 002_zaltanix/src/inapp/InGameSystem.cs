/*
 * Buys an in-game item with a server call, not a store purchase. A Purchase overload stores the
 * context, the item and one callback, sets LastPurchaseResult to IN_PROCESS and sends a CallInGame
 * request for the item's id. When the reply arrives, the result becomes SUCCESS or ERROR and the
 * stored callback is invoked. Only success also sends analytics for the resources spent and
 * gained. LastPurchaseResult doubles as a busy flag, so a Purchase made while a request is pending
 * is dropped without any callback.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;
using zaltanix.corebase.user;
using Zenject;
using UnityEngine;

namespace zaltanix.inapp
{
    public class InGameSystem : IInGameSystem, IInitializable
    {
        // Variables
        private string _context;
        /// <summary>
        /// After a Purchase call only one of this and _onPurchaseEnds is non-null, because each
        /// overload clears the other; a previous purchase's callback is never reused.
        /// </summary>
        private OnPurchase _purchaseFinishedAction;
        private OnInGamePurchaseEnds _onPurchaseEnds;

        // Injections
        [Inject] private IAnalyticsProvider _analyticsProvider;

        // Properties
        public InGameStaticModel InGame { get; protected set; }
        public PURCHASE_RESULT LastPurchaseResult { get; protected set; }

        //Methods
        [System.Obsolete("Purchase(InGameStaticModel, string, OnPurchase) method is deprecated, please use Purchase(InAppStaticModel, string, OnInGamePurchaseEnds) instead.")]
        public void Purchase(InGameStaticModel inGame, string context, OnPurchase purchaseFinishedAction)
        {
            // Initialize sets SUCCESS, so the first purchase passes this check.
            if (LastPurchaseResult != PURCHASE_RESULT.IN_PROCESS)
            {
                _purchaseFinishedAction = purchaseFinishedAction;
                _onPurchaseEnds = null;
                CommonPurchase(inGame, context);
            }
        }

        public void Purchase(InGameStaticModel inGame, string context, OnInGamePurchaseEnds onPurchaseEnds)
        {
            if (LastPurchaseResult != PURCHASE_RESULT.IN_PROCESS)
            {
                _onPurchaseEnds = onPurchaseEnds;
                _purchaseFinishedAction = null;
                CommonPurchase(inGame, context);
            }
        }

        private void CommonPurchase(InGameStaticModel inGame, string context)
        {
            _context = context;
            InGame = inGame;
            LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            RequestInGame();
        }

        private void RequestInGame()
        {
            // The request is resolved from the loaded scene's SceneContext container on every
            // purchase, so a SceneContext must exist in that scene. InGame must already be set by
            // CommonPurchase.
            CallInGame request = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<CallInGame>();
            request.inGame = InGame.id;
            request.Call(
              (callData) =>
              {
                  // The result is set before the callbacks run, so a callback that reads
                  // LastPurchaseResult or starts a new purchase sees SUCCESS, not IN_PROCESS.
                  LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
                  SendEvents();
                  if(_purchaseFinishedAction != null)
                  {
                      _purchaseFinishedAction(LastPurchaseResult);
                  }
                  if(_onPurchaseEnds != null)
                  {
                      // The 'as' cast gives null if the reply is not a CallInGame.
                      _onPurchaseEnds(callData as CallInGame);
                  }
              },
              (callData) =>
              {
                  LastPurchaseResult = PURCHASE_RESULT.ERROR;
                  if(_purchaseFinishedAction != null)
                  {
                      _purchaseFinishedAction(LastPurchaseResult);
                  }
                  if(_onPurchaseEnds != null)
                  {
                      _onPurchaseEnds(callData as CallInGame);
                  }
              });
        }

        private void SendEvents()
        {
            var customFields = new Dictionary<string, string>();
            string[] path = { _context, "InGame" };
            var designEvent = new DesignEvent(InGame.id, customFields, path);
            _analyticsProvider.SendEvent(designEvent);
            // InGame.amount of InGame.resource is subtracted and InGame.amount_result of
            // InGame.result_resource is added, both tagged with the purchase context and item id.
            var resourceEvent = new ResourceEvent(ResourceEvent.EType.Substraction, _context, InGame.id, InGame.amount, InGame.resource);
            _analyticsProvider.SendEvent(resourceEvent);
            resourceEvent = new ResourceEvent(ResourceEvent.EType.Addition, _context, InGame.id, InGame.amount_result, InGame.result_resource);
            _analyticsProvider.SendEvent(resourceEvent);
        }

        public void Initialize()
        {
            LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
        }
    }
}

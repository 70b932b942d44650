/*
 * Runs a store purchase end to end. Purchase stores the item and context, checks that native store
 * data is loaded, marks the purchase in process, turns off the restart manager's inactivity check
 * and starts the native flow. OnPurchaseFinished stops on failure; otherwise it sends the receipt
 * to the server with CallInApp, whose reply may start a CallTestTid check that gates the business
 * and resource analytics. LastPurchaseResult lets only one purchase run at a time. Each purchase
 * keeps one of two callback styles and clears the other, and both CallPurchaseEvent overloads
 * restore the inactivity check and set the final result.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;
using zaltanix.kernel;
using Zaltanix.Core.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.inapp
{
	public class InAppSystem : MonoBehaviour, IInAppSystem, IInitializable
	{
		/// <summary>
		/// Labels for server check failures. reply.errorCode is cast without a check, so an
		/// unlisted code such as 500 still casts, and its ToString gives "500".
		/// </summary>
		public enum EServerCheckError : int
		{
			NotFound = 800,
			InvalidReceipt = 803,
		}

		[Inject]
		private INativeInAppSystem _nativeInAppSystem;

		[Inject]
		private IAnalyticsProvider _analyticsProvider;

		[Inject]
		private RestartManager _restartManager;

		[Inject]
		private AnalyticsSettings _analyticsSettings;
		
		/// <summary>
		/// Starting at SUCCESS keeps the IN_PROCESS guard from blocking the first Purchase.
		/// </summary>
		public void Initialize()
		{
			LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
		}

		public PURCHASE_RESULT LastPurchaseResult { get; protected set; }

		public InAppStaticModel InApp { get; protected set; }

		private OnPurchase _purchaseFinishedAction;

		private OnPurchaseEnds _onPurchaseEnds;
		
		private string _context;

		[Obsolete("Purchase(InAppStaticModel, string, OnPurchase) method is deprecated, please use Purchase(InAppStaticModel, string, OnPurchaseEnds) instead.")]
		public void Purchase(InAppStaticModel inApp, string context, OnPurchase purchaseFinishedAction)
		{
			// A request made while another is in process is dropped: no callback is stored for it
			// or invoked.
			if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
				return;

			_purchaseFinishedAction = purchaseFinishedAction;
			_onPurchaseEnds = null;
			CommonPurchase(inApp, context);
		}
		
		public void Purchase(InAppStaticModel inApp, string context, OnPurchaseEnds onPurchaseEnds)
		{
			if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
				return;

			// Clearing the other style's callback makes the result branches below notify only the
			// style this purchase used.
			_onPurchaseEnds = onPurchaseEnds;
			_purchaseFinishedAction = null;
			CommonPurchase(inApp, context);
		}

		private void CommonPurchase(InAppStaticModel inApp, string context)
		{
			InApp = inApp;
			_context = context;
			
			// Without loaded store data the purchase fails at once, before the inactivity check is
			// turned off and before any analytics are sent.
			if (!_nativeInAppSystem.areNativeInAppsLoaded)
			{
				LastPurchaseResult = PURCHASE_RESULT.ERROR;
				OnPurchaseFinished(PURCHASE_RESULT.ERROR);
				return;
			}

			// Set before the native call, so any Purchase arriving while the native flow runs is
			// rejected.
			LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
			_restartManager.isInactivityCheckDisabled = true;

			TrackCheckoutInitiated();

			// Perform the native purchase flow
			_nativeInAppSystem.Purchase(InApp.sku, OnPurchaseFinished);
		}

		private void TrackCheckoutInitiated()
		{
			var nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
			var checkoutInitiatedEvent =
				new CheckoutInitiatedEvent(InApp.code, InApp.id, nativeInApp.priceValue, nativeInApp.currencyCode);
			_analyticsProvider.SendEvent(checkoutInitiatedEvent);
		}

		private void OnPurchaseFinished(PURCHASE_RESULT result)
		{	
			// On failure no server call is made. The new-style callback gets a CallInApp whose
			// result is -1 for a cancel and 2 otherwise, which CallPurchaseEvent maps to CANCEL
			// and ERROR. The old-style callback gets the native system's own last result.
			if (result != PURCHASE_RESULT.SUCCESS)
			{
				if(_onPurchaseEnds != null)
				{
					var callPurchase = FindObjectOfType<SceneContext>().Container
						.Resolve<CallInApp>();
					if (result == PURCHASE_RESULT.CANCEL)
					{
						callPurchase.result = -1;
					}
					else
					{
						callPurchase.result = 2;
					}
					
					CallPurchaseEvent(callPurchase);
				}
				
				if(_purchaseFinishedAction != null)
				{
					CallPurchaseEvent(_nativeInAppSystem.lastPurchaseResult);
				}
				return; // Something went wrong!
			}

			// Notify server with receipt.
			RequestInApp();
		}

		/// <summary>
		/// Sends the item id, the receipt, the price as a number string and as the store's display
		/// string, the currency code and, when present, the signature to the server.
		/// </summary>
		private void RequestInApp()
		{
			SceneContext context = FindObjectOfType<SceneContext>();
			var container = context.Container;
			var call = container.Resolve<CallInApp>();
			call.inApp = InApp.id;
			call.receipt = _nativeInAppSystem.receipt;

			var nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
			// We don`t want to have "200 EEK" costs
			// We do want to have "200.0" costs
			call.Idfa = GetIDFA();
			call.Quantity = nativeInApp.priceValue.ToString();
			call.QuantityStrign = nativeInApp.price;
			call.CurrencyCode = nativeInApp.currencyCode;
			call.PackName = InApp.id;
			
			if (!string.IsNullOrEmpty(_nativeInAppSystem.signature))
			{
				call.key = _nativeInAppSystem.signature; // Needed for server side check
			}

			// Checking and analytics start first, then the stored callback hears of success.
			// Verification runs unless the account is a test account with test-purchase analytics
			// off; in that case the events are sent at once, with no server check.
			call.Call(newReply =>
			{
				if (!_nativeInAppSystem.isTestAccount || _analyticsSettings.areTestPurchaseAnalyticsEnabled)
				{
					string tid = (newReply as CallInApp).tid;
					VerifyInApp(tid, container);
				}
				else
				{
					SendEventsToAnalytics();
				}
				
				if(_purchaseFinishedAction != null)
				{
					CallPurchaseEvent(PURCHASE_RESULT.SUCCESS);
				}

				if(_onPurchaseEnds != null)
				{
					CallPurchaseEvent(newReply as CallInApp);
				}
			}, reply =>
			{
				if(_purchaseFinishedAction != null)
				{
					CallPurchaseEvent(PURCHASE_RESULT.ERROR);
				}
				
				if(_onPurchaseEnds != null)
				{
					CallPurchaseEvent(reply as CallInApp);
				}
			});
		}

		public static string GetIDFA()
		{
			return "";
		}

		/// <summary>
		/// Records that the check started, then asks the server about the transaction id. On
		/// success the business and resource analytics go out only if the reply's v flag is true;
		/// on failure the error code is logged instead.
		/// </summary>
		private void VerifyInApp(string tid, DiContainer container)
		{
			SendServerCheckStartedAnalytic(InApp);
			var callVerify = container.Resolve<CallTestTid>();
			callVerify.tid = tid;
			callVerify.Call(call =>
			{
				SendServerCheckSuccessAnalytic(InApp);
				if (callVerify.v)
				{
					SendEventsToAnalytics();
				}
			}, reply =>
			{
				EServerCheckError errorCode = (EServerCheckError)reply.errorCode;
                SendServerCheckFailedAnalytic(InApp, errorCode);
			});
		}
		
		[Obsolete("CallPurchaseEvent(PURCHASE_RESULT) method is deprecated, please use CallPurchaseEvent(CallInApp) instead.")]
		private void CallPurchaseEvent(PURCHASE_RESULT purchaseResult)
		{
			_restartManager.isInactivityCheckDisabled = false;
			
			LastPurchaseResult = purchaseResult;

			if (_purchaseFinishedAction != null)
				_purchaseFinishedAction(LastPurchaseResult);
		}

		private void CallPurchaseEvent(CallInApp call)
		{
			// The inactivity check is turned back on for every outcome, before the callback runs.
			_restartManager.isInactivityCheckDisabled = false;
			
			// Codes other than -1 and 1 (2, or 0 from a failed server call) end it as an error.
			switch (call.result)
			{
				case -1:
					LastPurchaseResult = PURCHASE_RESULT.CANCEL;
					break;
				case 1:
					LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
					break;
				default:
					LastPurchaseResult = PURCHASE_RESULT.ERROR;
					break;
			}

			if(_onPurchaseEnds != null)
			{
				_onPurchaseEnds.Invoke(call);
			}
		}
		
		/// <summary>
		/// Sends, in this order: a design event filed under the context and "InApp", a price debug
		/// event, a business event carrying the receipt and signature, and one resource event for
		/// each granted resource.
		/// </summary>
		private void SendEventsToAnalytics()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			string[] nestedList = new string[2] {_context,"InApp"};
			DesignEvent purchaseEvent = new DesignEvent(InApp.id, dictionary, nestedList);
			_analyticsProvider.SendEvent(purchaseEvent);

			SendInAppDebugEvent(InApp);

			var nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
			BusinessEvent businessEvent = new BusinessEvent(InApp.code, InApp.id, nativeInApp.priceValue, nativeInApp.price, nativeInApp.currencyCode, _context, _nativeInAppSystem.receipt, _nativeInAppSystem.signature);
			_analyticsProvider.SendEvent(businessEvent);

			int resourcesCount = InApp.GetResourcesCount();

			for (int i = 0; i < resourcesCount; i++)
			{
				string resourceType = InApp.GetResourceType(i);
				int value = InApp.GetResourceAmount(i);
				// Skips entries whose amount is below 1 or whose type is empty or "-". With types
				// "gems" and "-" and amounts 50 and 10, only one event, gems 50, is sent.
				if(value >= 1 && !String.IsNullOrEmpty(resourceType) && resourceType != "-")
				{
					ResourceEvent resourceAddition = new ResourceEvent(ResourceEvent.EType.Addition, _context, InApp.id, value, resourceType);
					_analyticsProvider.SendEvent(resourceAddition);
				}
			}
		}
		
		private void SendInAppDebugEvent(InAppStaticModel inApp)
		{
			NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
			DesignEvent priceCheckDesignEvent = new DesignEvent($"{nativeInApp.priceValue.ToString()} {nativeInApp.currencyCode}", null, new[] { "InApps", "Debug", "Price Check", inApp.code });
			_analyticsProvider.SendEvent(priceCheckDesignEvent);
		}

		private void SendServerCheckStartedAnalytic(InAppStaticModel inApp)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			DesignEvent designEvent = new DesignEvent(inApp.id, dictionary, new[] { "InApps", "Server", "Started" });
			_analyticsProvider.SendEvent(designEvent);
		}
		
		private void SendServerCheckSuccessAnalytic(InAppStaticModel inApp)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			DesignEvent designEvent = new DesignEvent(inApp.id, dictionary, new[] { "InApps", "Server", "Success" });
			_analyticsProvider.SendEvent(designEvent);
		}
		
		private void SendServerCheckFailedAnalytic(InAppStaticModel inApp, EServerCheckError error)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string> { { "error:", error.ToString() } };
			DesignEvent designEvent = new DesignEvent(inApp.id, dictionary, new[] { "InApps", "Server", "Failed" });
			_analyticsProvider.SendEvent(designEvent);

			ErrorEvent errorEvent = new ErrorEvent(error.ToString(), ErrorEvent.ESeverity.Info, $"Failed to check InApp purchase of {inApp.id} with the server.");
			_analyticsProvider.SendEvent(errorEvent);
		}
	}
}

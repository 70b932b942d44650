/*
 * Base MonoBehaviour for native store purchases, with each subclass supplying the store call in
 * DoPurchase. It keeps the product and subscription dictionaries, the last receipt and signature,
 * and a retrying purchase loop. Purchase resets the try counter and calls ForcePurchase, which
 * sends a try event, calls DoPurchase and starts a coroutine that polls lastPurchaseResult every
 * frame until it leaves IN_PROCESS. An ERROR within the try limit starts another attempt. Any
 * other ending sends an outcome event, re-enables the minimized check a frame later and invokes
 * the stored callback.
 */
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using CodeStage.AntiCheat.ObscuredTypes;
using zaltanix.kernel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.inapp
{
    public abstract class NativeInAppSystem : MonoBehaviour, INativeInAppSystem
    {
        // Variables
        private int _tries;
        private string _lastPurchaseSku;
        protected float _retryDelay;
        private Coroutine _waitForPurchaseCoroutine;
		private OnPurchase _purchaseCallback;

        // Injections
        [Inject]
        private RestartManager _restartManager = null;
        [Inject]
        protected IAnalyticsProvider analyticsProvider;

        // Properties
        [HideInInspector]
        public InAppSettings settings { get; protected set; }
        public Dictionary<string, NativeInApp> nativeInApps { get; protected set; }
        public Dictionary<string, INativeSubscription> nativeSubcriptions { get; protected set; }
        public bool areNativeInAppsLoaded { get; protected set; }
        public PURCHASE_RESULT lastPurchaseResult { get; protected set; }
        public string receipt { get; protected set; }
        public string signature { get; protected set; }
        public ObscuredBool isTestAccount { get; protected set; }
        public string[] Skus { get; protected set; }

        //Methods

        public virtual void Initialize()
        {
            Debug.Log("#InApp# Initialize");          
            // Dependencies and dictionaries are created only on the first call, so a later
            // Initialize keeps loaded products but still resets the result below.
            if(nativeInApps == null)
            {
            var container = ProjectContext.Instance.Container;
            settings = container.Resolve<InAppSettings>();       
            analyticsProvider = container.Resolve<IAnalyticsProvider>();            
            nativeInApps = new Dictionary<string, NativeInApp>();
            nativeSubcriptions = new Dictionary<string, INativeSubscription>();
            }       
            // ERROR rather than IN_PROCESS, so the first Purchase passes its guard.
            lastPurchaseResult = PURCHASE_RESULT.ERROR;
        }

        public virtual void RequestInAppsData()
        {
            Debug.Log("#InApp# RequestInAppsData");           
            areNativeInAppsLoaded = false;
        }

		public void Purchase (string sku, OnPurchase newPurchaseCallback)
        {
            // While a purchase is pending the call is ignored and newPurchaseCallback is never
            // invoked.
            if (lastPurchaseResult != PURCHASE_RESULT.IN_PROCESS)
            {
				SendInAppPurchaseStartAnalytic(sku);
				_purchaseCallback = newPurchaseCallback;
				_tries = 0;
				_retryDelay = settings.initialRetryDelay;
				_lastPurchaseSku = sku;
				ForcePurchase(sku);
			}
		}		

        /// <summary>
        /// Waits time seconds, then calls the virtual RequestInAppsData again; the base version
        /// clears areNativeInAppsLoaded.
        /// </summary>
        protected IEnumerator RetryRequestInAppsData (float time)
        {
            yield return new WaitForSeconds(time);
			RequestInAppsData();
		}

		protected void ForcePurchase(string productId)
        {
            Debug.Log("ForcePurchase productId: " + productId);
            _tries ++;
            // The minimized check stays disabled across all retries and is re-enabled only by
            // WaitAndEnableMinimizedCheck once the purchase ends.
            _restartManager.isMinimizedCheckDisabled = true;
            SendInAppPurchaseTryAnalytic(productId, _tries);
            DoPurchase(productId);
            // Any earlier wait loop is stopped before a new one starts, so only one loop reads
            // lastPurchaseResult. DoPurchase runs first and may already have set the result, as
            // NativeInAppSystemOther does synchronously.
            StopWaitForPurchase();
            _waitForPurchaseCoroutine = StartCoroutine(WaitForPurchase()); 
        }

        private IEnumerator WaitForPurchase()
        {
            // DoPurchase is expected to set IN_PROCESS and later a final result; if it leaves
            // ERROR, the loop ends at once and a retry follows.
            while (lastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
            {
                yield return null;
            }

            // _tries already counts the failed attempt, so up to maxPurchaseTries + 1 attempts are
            // made. With maxPurchaseTries 2, failures at tries 1 and 2 retry, and the failure at
            // try 3 is reported.
            if (lastPurchaseResult == PURCHASE_RESULT.ERROR && _tries <= settings.maxPurchaseTries)
            {
                ForcePurchase(_lastPurchaseSku);
            }
            else
            {
                // Any other result sends no outcome event but still reaches the callback.
                switch (lastPurchaseResult)
                {
                    case PURCHASE_RESULT.SUCCESS:
                        SendInAppPurchaseSuccessAnalytic(_lastPurchaseSku);
                        break;
                    case PURCHASE_RESULT.ERROR:
                        SendInAppPurchaseFailedAnalytic(_lastPurchaseSku);
                        break;
                    case PURCHASE_RESULT.CANCEL:
                        SendInAppPurchaseCanceledAnalytic(_lastPurchaseSku);
                        break;
                }

                Debug.Log("purchase receipt: " + receipt + ", key: " + signature);
                StartCoroutine(WaitAndEnableMinimizedCheck());

                if (_purchaseCallback != null)
				{
					_purchaseCallback(lastPurchaseResult);
				}

            }
            Debug.Log("Purchase finished");
        }

        private IEnumerator WaitAndEnableMinimizedCheck()
        {
            // Waiting one frame keeps the minimized check off until the frame after the callback
            // below has run.
            yield return null;
             _restartManager.isMinimizedCheckDisabled = false;
        }

        private void StopWaitForPurchase()
        {
            if(_waitForPurchaseCoroutine != null)
        {
                StopCoroutine(_waitForPurchaseCoroutine);
                _waitForPurchaseCoroutine = null;
            }
        }

        private void SendInAppPurchaseStartAnalytic(string sku)
        {
            string[] path = { "InApps", "Client", "Start" };
            var customFields = new Dictionary<string, string>{ { "sku", sku } };
            var designEvent = new DesignEvent(sku, customFields, path);
            analyticsProvider.SendEvent(designEvent);
        }

        private void SendInAppPurchaseTryAnalytic(string sku, int tries)
        {
            string[] path = { "InApps", "Client", "Try" };
            var customFields = new Dictionary<string, string> { { "sku", sku }, { "tries", tries.ToString() } };
            var designEvent = new DesignEvent(sku, customFields, path);
            analyticsProvider.SendEvent(designEvent);
        }

        private void SendInAppPurchaseSuccessAnalytic(string sku)
        {
            string[] path = { "InApps", "Client", "Success" };
            var customFields = new Dictionary<string, string> { { "sku", sku } };
            var designEvent = new DesignEvent(sku, customFields, path);
            analyticsProvider.SendEvent(designEvent);
        }

        private void SendInAppPurchaseFailedAnalytic(string sku)
        {
            string[] path = { "InApps", "Client", "Failed" };
            var customFields = new Dictionary<string, string> { { "sku", sku } };
            var designEvent = new DesignEvent(sku, customFields, path);
            analyticsProvider.SendEvent(designEvent);
        }

        private void SendInAppPurchaseCanceledAnalytic(string sku)
        {
            string[] path = { "InApps", "Client", "Canceled" };
            var customFields = new Dictionary<string, string> { { "sku", sku } };
            var designEvent = new DesignEvent(sku, customFields, path);
            analyticsProvider.SendEvent(designEvent);
        }

        /// <summary>
        /// Must start the store purchase for productId and set lastPurchaseResult, plus receipt and
        /// signature where the store provides them; the wait loop polls the result.
        /// </summary>
        protected abstract void DoPurchase(string productId);
    }

}

/*
 * Sells server-defined sales that are backed by store products. Purchase finds the sale in the
 * warehouse and chains three asynchronous steps: the native store purchase, a server purchase call
 * carrying the receipt and price data, and a server check of the returned tid. A step that fails
 * sets LastOperationError, sends a failure analytic and calls onFailure. Refresh and a successful
 * server purchase both rebuild the sales warehouse from the dynamic model, first removing every
 * sale when the server reports none.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Funnel;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using zaltanix.corebase.user;
using zaltanix.kernel;
using UnityEngine;
using Zenject;

namespace zaltanix.inapp
{
	public class SalesSystem : ISalesSystem, IInitializable
    {
        // Internal types
        public enum EError
        {
            /// <summary>
            /// Explicit values; NONE is what Initialize and each Purchase reset to.
            /// </summary>
            NONE = 0,
            INVALID_TOKEN = 1,
            NATIVE_CANCELED = 2,
            NATIVE_ERROR = 3,
            SERVER_ERROR = 4,
        };

        // Injections
        [Inject]
        private CallTestTid.Factory _testInAppFactory = null;

        [Inject]
        private CallRefreshSales.Factory _refreshFactory = null;

        [Inject]
        private CallPurchaseSale.Factory _purchaseSaleFactory = null;

        [Inject]
        private SaleFactory _saleFactory = null;

        [Inject]
        private IWarehouse<ISale> _salesWarehouse = null;

        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel = null;

        [Inject]
        private IGameStaticModel _gameStaticModel = null;

        [Inject]
        private IAnalyticsProvider _analyticsProvider = null;

        [Inject]
        private AnalyticsSettings _analyticsSettings = null;

        [Inject]
        private RestartManager _restartManager = null;

        [Inject]
        private INativeInAppSystem _nativeInAppSystem = null;

        [Inject(Id = "localplayer")]
        private UserModel _userModel;

        [Inject]
        private FunnelSystem _funnelSystem = null;

        // Properties
        public EError LastOperationError { get; private set; }
        public int LastServerErrorCode { get; private set; }

        // Methods
        public void Purchase(string id, Action<CallPurchaseSale> onSuccess, Action onFailure)
        {
            // An unknown id fails before the error fields are reset, so LastOperationError still
            // holds the previous purchase's value.
            ISale sale = _salesWarehouse.Find(id);

            if (sale == null)
            {
                onFailure();
                return;
            }

            LastOperationError = EError.NONE;
            LastServerErrorCode = 0;

            // The nested callbacks make the stages strictly sequential: the server is called only
            // after the store reports SUCCESS, and the tid check runs only after the server reply.
            PurchaseInAppInDevice(sale.InApp,
                () =>
                {
                    PurchaseSaleInServer(sale,
                        (purchase) =>
                        {
                            CheckInAppPurchaseValidity(purchase.tid,
                                () =>
                                {
                                    LastOperationError = EError.NONE;
                                    SendPurchaseAnalytic(sale);
                                    onSuccess(purchase);
                                },
                                () =>
                                {
                                    LastOperationError = EError.INVALID_TOKEN;
                                    SendPurchaseFailedAnalytic(sale, LastOperationError);
                                    onFailure();
                                });
                        },
                        () =>
                        {
                            LastOperationError = EError.SERVER_ERROR;
                            SendPurchaseFailedAnalytic(sale, LastOperationError);
                            onFailure();
                        });
                },
                (bool canceled) =>
                {
                    // CANCEL from the store becomes NATIVE_CANCELED; ERROR, any other non-success
                    // result and a null in-app become NATIVE_ERROR.
                    LastOperationError = canceled ? EError.NATIVE_CANCELED : EError.NATIVE_ERROR;
                    SendPurchaseFailedAnalytic(sale, LastOperationError);
                    onFailure();
                });
        }

        public void Refresh(Action onSuccess, Action onFailure)
        {
            var call = _refreshFactory.Create();
            call.Call(
                (reply) =>
                {
                    // The error code is stored on success too, so it always reflects the latest
                    // refresh reply.
                    LastServerErrorCode = reply.errorCode;

                    var refreshReply = reply as CallRefreshSales;
                    if (refreshReply.noSales)
                    {
                        // Ids are copied first so RemoveSale does not change the collection being
                        // enumerated.
                        var saleIdsToRemove = new List<string>();
                        foreach (var saleId in _gameDynamicModel.Sales)
                        {
                            saleIdsToRemove.Add(saleId);
                        }

                        for (int i = 0; i < saleIdsToRemove.Count; i++)
                        {
                            _gameDynamicModel.RemoveSale(saleIdsToRemove[i]);
                        }
                    }

                    // Runs whether or not sales were removed, so after a successful refresh the
                    // warehouse matches the dynamic model.
                    RefreshWarehouses();

                    onSuccess();
                },
                (reply) =>
                {
                    LastServerErrorCode = reply.errorCode;
                    onFailure();
                });
        }

        protected void PurchaseInAppInDevice(InAppStaticModel inApp, Action onSuccess, Action<bool> onFailure)
        {
            if (inApp == null)
            {
                onFailure(false);
                return;
            }

            // The inactivity check stays off while the native purchase runs and is turned back on
            // when the native system reports any result.
            _restartManager.isInactivityCheckDisabled = true;
            _nativeInAppSystem.Purchase(inApp.sku,
                result =>
                {
					_restartManager.isInactivityCheckDisabled = false;
                    if (result != PURCHASE_RESULT.SUCCESS)
                    {
                        bool canceled = result == PURCHASE_RESULT.CANCEL;
                        onFailure(canceled);
                        return;
                    }

                    onSuccess();
                });
        }

        protected void PurchaseSaleInServer(ISale sale, Action<CallPurchaseSale> onSuccess, Action onFailure)
        {
            if (sale == null)
            {
                onFailure();
                return;
            }

            var call = _purchaseSaleFactory.Create();
            call.saleId = sale.Id;
            call.inApp = sale.InAppId;
            call.inApp = sale.InApp.id;
            call.receipt = _nativeInAppSystem.receipt;
            // The store product must be loaded under the sale's sku; otherwise the Dictionary
            // indexer throws KeyNotFoundException before the call is sent.
            NativeInApp inapp = _nativeInAppSystem.nativeInApps[sale.InApp.sku];
            call.Idfa = InAppSystem.GetIDFA();
            // Quantity is the float price converted with ToString, so its format follows the
            // current culture; QuantityStrign is the store's own formatted price string.
            call.Quantity = inapp.priceValue.ToString();
            call.QuantityStrign = inapp.price;
            call.CurrencyCode = inapp.currencyCode;
            call.PackName = sale.InApp.id;
            // The key is left unset when the store gave no signature.
            if (!string.IsNullOrEmpty(_nativeInAppSystem.signature))
                call.key = _nativeInAppSystem.signature;

            // Unlike Refresh, a successful reply here does not update LastServerErrorCode.
            call.Call(
                (reply) =>
                {
                    var purchaseReply = reply as CallPurchaseSale;
                    if (purchaseReply.noSales)
                    {
                        var saleIdsToRemove = new List<string>();
                        foreach (var saleId in _gameDynamicModel.Sales)
                        {
                            saleIdsToRemove.Add(saleId);
                        }

                        for (int i = 0; i < saleIdsToRemove.Count; i++)
                        {
                            _gameDynamicModel.RemoveSale(saleIdsToRemove[i]);
                        }
                    }

                    RefreshWarehouses();

                    // The reply is passed on so the caller receives the tid that
                    // CheckInAppPurchaseValidity sends back to the server.
                    onSuccess(purchaseReply);
                },
                (reply) =>
                {
                    LastServerErrorCode = reply.errorCode;
                    onFailure();
                });
        }

        protected void CheckInAppPurchaseValidity(string serverToken, Action onSuccess, Action onFailure)
        {
            // Test-account purchases skip the server token check and count as valid, unless test
            // purchase analytics are enabled in the analytics settings.
            if (_nativeInAppSystem.isTestAccount
                && !_analyticsSettings.areTestPurchaseAnalyticsEnabled)
            {
                onSuccess();
                return;
            }

            var call = _testInAppFactory.Create();
            call.tid = serverToken;
            call.Call(
                (reply) =>
                {
                    onSuccess();
                },
                (reply) =>
                {
                    LastServerErrorCode = reply.errorCode;
                    onFailure();
                });
        }

        public virtual void RefreshWarehouses()
        {
            // The warehouse is emptied and rebuilt from scratch, so sales gone from the dynamic
            // model disappear, and ids whose model is null are skipped.
            _salesWarehouse.Clear();

            foreach (string saleId in _gameDynamicModel.Sales)
            {
                SaleDynamicModel saleModel = _gameDynamicModel.GetSale(saleId);
                if (saleModel != null)
                {
                    ISale sale = _saleFactory.Create();
                    sale.AssociateWith(saleModel);
                    _salesWarehouse.Register(saleId, sale);
                    AssignSale(sale);
                }
            }

            // Called once, after every sale of this rebuild has been registered.
            _salesWarehouse.ResolveAllReferences();
        }

        protected void AssignSale(ISale sale)
        {
            const string SALE_KEY = "CURRENT_SALE";
            // Only the last assigned id is stored, so an event fires whenever the id differs. With
            // A stored and sales A then B, only B sends an event and becomes stored; the next
            // rebuild then sends events for both A and B.
            if (PlayerPrefs.GetString(SALE_KEY) != sale.Id)
            {
                SendSaleAssignedAnalytic(sale);
                PlayerPrefs.SetString(SALE_KEY, sale.Id);
            }
        }

        protected void SendPurchaseAnalytic(ISale sale)
        {
            // Uses the same store product lookup as the server call, so the sku must be present in
            // nativeInApps.
            NativeInApp inAppProduct = _nativeInAppSystem.nativeInApps[sale.InApp.sku];
            var bussinesEvent = new BusinessEvent(sale.InApp.code, sale.InApp.id,
                (float)inAppProduct.priceValue, inAppProduct.price,
                inAppProduct.currencyCode, "SALE",
                        _nativeInAppSystem.receipt, _nativeInAppSystem.signature);
            _analyticsProvider.SendEvent(bussinesEvent);

            // Design event when is sale and funnel
            if (_userModel.funnel >= 0)
            {
                var saleDesignEvent = new DesignEvent(sale.Id, null, new string[]{"Sales",
                 _funnelSystem.FunnelId,"Purchased"});
                _analyticsProvider.SendEvent(saleDesignEvent);
            }

            // One Addition event for each resource the in-app grants, tagged with the in-app code
            // and id.
            int size = sale.InApp.GetResourcesCount();
            for (int i = 0; i < size; i++)
            {
                string resource = sale.InApp.GetResourceType(i);
                int amount = sale.InApp.GetResourceAmount(i);
                var resourceEvent = new ResourceEvent(ResourceEvent.EType.Addition, sale.InApp.code,
                    sale.InApp.id, amount, resource);
                _analyticsProvider.SendEvent(resourceEvent);
            }
        }

        protected void SendPurchaseFailedAnalytic(ISale sale, EError error)
        {
            // Cancellations are reported as design events, not as errors.
            if (error == EError.NATIVE_CANCELED)
            {
                var designEvent = new DesignEvent(sale.Id, null, new string[]{"Sales",
                    "Canceled"});
                _analyticsProvider.SendEvent(designEvent);


                // Send Design Sale +  Funnel event
                if (_userModel.funnel >= 0)
                {
                    var funnelDesignEvent = new DesignEvent(sale.Id, null, new string[]{"Sales",
                                                                                _funnelSystem.FunnelId,"Canceled"});
                    _analyticsProvider.SendEvent(funnelDesignEvent);
                }
            }
            else
            {
                var severity = ErrorEvent.ESeverity.Error;
                // INVALID_TOKEN and NATIVE_ERROR are logged at Info severity, and SERVER_ERROR at
                // Error. The id embeds the enum name, e.g. SALE_ERROR_SERVER_ERROR.
                if (error == EError.INVALID_TOKEN || error == EError.NATIVE_ERROR)
                    severity = ErrorEvent.ESeverity.Info;
                var errorEvent = new ErrorEvent($"SALE_ERROR_{error}", severity,
                    $"Failed to purchase sale with error {error}");

                _analyticsProvider.SendEvent(errorEvent);
            }
        }

        protected void SendSaleAssignedAnalytic(ISale sale)
        {
            var designEvent = new DesignEvent(sale.Id, null, new string[]{"Sales",
                "Assigned"});
            _analyticsProvider.SendEvent(designEvent);
        }

        // IInitializable
        public void Initialize()
        {
            // Only the operation error is reset; LastServerErrorCode keeps its value.
            LastOperationError = EError.NONE;
        }
    }
}

using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace zaltanix.inapp
{
    /// <summary>
    /// The device's store: its products, one purchase at a time, and the receipt of the last one.
    /// </summary>
    public interface INativeInAppSystem
    {
        InAppSettings settings { get; }

        Dictionary<string, NativeInApp> nativeInApps { get; }

        bool areNativeInAppsLoaded { get; }

        PURCHASE_RESULT lastPurchaseResult { get; }

        string receipt { get; }

        string signature { get; }

        ObscuredBool isTestAccount { get; }

        string[] Skus { get; }

        void Initialize();

        void Purchase(string sku, OnPurchase newPurchaseCallback);
    }

    /// <summary>
    /// A subscription product of the store.
    /// </summary>
    public interface INativeSubscription
    {
    }
}

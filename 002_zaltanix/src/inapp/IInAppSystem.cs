using zaltanix.corebase;

namespace zaltanix.inapp
{
    /// <summary>
    /// Real-money purchases: the store, then the server's receipt check.
    /// </summary>
    public interface IInAppSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }

        void Initialize();

        void Purchase(InAppStaticModel inApp, string context, OnPurchase purchaseFinishedAction);

        void Purchase(InAppStaticModel inApp, string context, OnPurchaseEnds onPurchaseEnds);
    }

    /// <summary>
    /// Purchases with the game's own currencies, decided by the server.
    /// </summary>
    public interface IInGameSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }

        void Initialize();

        void Purchase(InGameStaticModel inGame, string context, OnPurchase purchaseFinishedAction);

        void Purchase(InGameStaticModel inGame, string context, OnInGamePurchaseEnds onPurchaseEnds);
    }
}

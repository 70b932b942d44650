using zaltanix.coreserver.calls.inapp;

namespace zaltanix.inapp
{
    /// <summary>
    /// A purchase ended with this result.
    /// </summary>
    public delegate void OnPurchase(PURCHASE_RESULT result);

    /// <summary>
    /// An in-app purchase ended: the server call carries the result code (-1 cancel, 1 success,
    /// 2 error) and the reply.
    /// </summary>
    public delegate void OnPurchaseEnds(CallInApp call);

    /// <summary>
    /// An in-game purchase ended: the server call carries the reply.
    /// </summary>
    public delegate void OnInGamePurchaseEnds(CallInGame call);
}

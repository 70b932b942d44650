using System;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;

namespace zaltanix.inapp
{
    /// <summary>
    /// The player's sales: refreshed from the server, bought through the store.
    /// </summary>
    public interface ISalesSystem
    {
        void Initialize();

        void Purchase(string id, Action<CallPurchaseSale> onSuccess, Action onFailure);

        void Refresh(Action onSuccess, Action onFailure);

        void RefreshWarehouses();
    }
}

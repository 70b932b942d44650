/*
 * Builds the server call that purchases a sale. Setting the write-only saleId property adds it as
 * a request parameter, and OnInject sets the command path after the base injection step has run.
 */
using zaltanix.coreserver.calls.gachas;

namespace Zaltanix.Core.Game.Server.Calls.InApp.Sales
{
    using zaltanix.coreserver.calls;
    using zaltanix.coreserver.calls.inapp;

    public class CallPurchaseSale : CallInApp
    {
        public string saleId
        {
            set
            {
                AddParameter("saleId", value);
            }
        }

        public override void OnInject()
        {
            base.OnInject();
            // Assigned after base.OnInject, so this value replaces any command the base step may
            // set.
            command = "Sales/Purchase";
        }

        public class Factory : CallCreator<CallPurchaseSale>
        {
        }

        public bool noSales;
        public GachaPrizesModel[] prizes;
    }
}

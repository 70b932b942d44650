using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Sends a store purchase and its receipt; the reply's tid is the server's transaction id, its
    /// player the resources the purchase granted, its data the researches it levelled.
    /// </summary>
    public class CallInApp : CallSessionBinded
    {
        [JsonIgnore] public string inApp { set => AddParameter("inApp", value); }
        [JsonIgnore] public string receipt { set => AddParameter("receipt", value); }
        [JsonIgnore] public string key { set => AddParameter("key", value); }
        [JsonIgnore] public string Quantity { set => AddParameter("quantity", value); }
        [JsonIgnore] public string QuantityStrign { set => AddParameter("quantityString", value); }
        [JsonIgnore] public string CurrencyCode { set => AddParameter("currencyCode", value); }
        [JsonIgnore] public string Idfa { set => AddParameter("idfa", value); }
        [JsonIgnore] public string PackName { set => AddParameter("packName", value); }

        public string tid;
        /// <summary>The reply's player: the resources the purchase granted.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;
        /// <summary>The reply's data: the premium researches the purchase levelled.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.IGameDynamicModel data;

        [Inject]
        public virtual void OnInject()
        {
            command = "/InApp/Buy";
        }
    }
}

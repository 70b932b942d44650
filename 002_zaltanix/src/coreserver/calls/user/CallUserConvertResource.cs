using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Buys an amount of a resource with premium currency.
    /// </summary>
    public class CallUserConvertResource : CallSessionBinded
    {
        [JsonIgnore] public int amount { set => AddParameter("amount", value); }
        [JsonIgnore] public string resource { set => AddParameter("resource", value); }

        [Inject]
        public void OnInject()
        {
            command = "/User/ConvertResource";
        }
    }
}

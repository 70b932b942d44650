using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Verifies a purchase by its transaction id; v tells whether it is valid.
    /// </summary>
    public class CallTestTid : CallSessionBinded
    {
        [JsonIgnore] public string tid { set => AddParameter("tid", value); }

        public bool v;

        [Inject]
        public void OnInject()
        {
            command = "/InApp/TestTid";
        }

        public class Factory : CallCreator<CallTestTid>
        {
        }
    }
}

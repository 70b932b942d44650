using Newtonsoft.Json;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Asks the server to echo the voice text back.
    /// </summary>
    public class CallEcho : CallBase
    {
        [JsonIgnore] public string voice { set => AddParameter("voice", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Echo/Echo";
        }
    }
}

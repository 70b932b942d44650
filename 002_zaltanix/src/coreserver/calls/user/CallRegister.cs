using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Creates a user and opens its first session.
    /// </summary>
    public class CallRegister : CallUserSession
    {
        [Inject]
        public void OnInject()
        {
            command = "/User/Register";
        }
    }
}

using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// A call that carries the session of the logged-in user.
    /// </summary>
    public class CallSessionBinded : CallBase
    {
        [Inject] protected CoreServerSettings _serverSettings;

        [Inject]
        protected void AddSession()
        {
            AddParameter("session", _serverSettings.session);
        }
    }
}

using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Base of the nested Factory classes of the calls; creates injected calls.
    /// </summary>
    public class CallCreator<T> : Factory<T>
    {
    }
}

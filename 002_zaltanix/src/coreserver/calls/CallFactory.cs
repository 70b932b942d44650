using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Creates calls with their dependencies injected, so their inject methods set the command.
    /// </summary>
    public class CallFactory
    {
        [Inject] private DiContainer _container;

        public T Create<T>() where T : CallBase
        {
            return _container.Instantiate<T>();
        }
    }
}

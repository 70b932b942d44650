using System;

namespace Zaltanix.Kernel.Tasking
{
    /// <summary>
    /// A task that can be given follow-up actions and then run (MicroTask and its kinds).
    /// </summary>
    public interface Promise
    {
        Promise Then(Action thenAction);
        void Run();
    }
}

// Stand-in for Zenject's DisposableManager: when a context goes, the IDisposables bound in its
// container that were made are disposed, once, in the reverse order of their bindings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public partial class DiContainer
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (BindInfo b in Find(typeof(IDisposable), null).Reverse().ToList())
            {
                object made = b.HasInstance ? b.Instance : b.HasCachedValue ? b.CachedValue : null;
                if (made is IDisposable disposable && !ReferenceEquals(made, this) && done.Add(made)) disposable.Dispose();
            }
        }
    }
}

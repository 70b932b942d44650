/*
 * Stands in for a binding finalizer that is supplied later through the write-only SubFinalizer,
 * and forwards both finalization and the InheritInSubContainers flag to it.
 */
using ModestTree;

namespace Zenject
{
    public class BindFinalizerWrapper : IBindingFinalizer
    {
        IBindingFinalizer _subFinalizer;
        
        public IBindingFinalizer SubFinalizer
        {
            set { _subFinalizer = value; }
        }
        
        // Pass through the settings to our subfinalizer
        public bool InheritInSubContainers
        {
            // SubFinalizer must be set before this is read, because only FinalizeBinding asserts
            // it.
            get { return _subFinalizer.InheritInSubContainers; }
        }

        public void FinalizeBinding(DiContainer container)
        {
            Assert.IsNotNull(_subFinalizer, "Unfinished binding! Finalizer was not given.");

            _subFinalizer.FinalizeBinding(container);
        }
    }
}

/*
 * Binds AssertionSystem as a single shared instance under all its interfaces and its own type.
 */
using Zaltanix.Frameworks.Assertion.Systems;
using Zenject;

namespace Zaltanix.Frameworks.Assertion.Installers
{
    public class DiAssertionSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            this.Container.BindAllInterfacesAndSelf<AssertionSystem>().To<AssertionSystem>().AsSingle();
        }
    }
}

/*
 * Exposes the ColorLibrary assigned in the inspector as the single IColorLibrary for injection.
 */
using Zaltanix.Core.Game.Utils;
using Zenject;

namespace Zaltanix.Game.Installers
{
    public class DIColorLibraryInstaller : MonoInstaller
    {
        public ColorLibrary colorLibrary;

        public override void InstallBindings()
        {
            Container.Bind<IColorLibrary>().To<ColorLibrary>().FromInstance(colorLibrary).AsSingle();
        }
    }
}

/*
 * Binds one ChestSystem under itself and all its interfaces, plus a ChestFactory whose Create
 * builds a new ChestModel through the container each time.
 */
using zaltanix.chests;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Game.Installers
{
    public class DIChestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<ChestSystem>().To<ChestSystem>().AsSingle();
            Container.BindFactory<ChestModel, ChestFactory>().To<ChestModel>();
        }
    }
}

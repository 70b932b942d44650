/*
 * Registers item types with Zenject; only ItemSystem is AsSingle, so it is shared, while the other
 * three bindings set no scope.
 */
using Zenject;

namespace zaltanix.game
{
    using corebase;

    public class DIItemInstaller : MonoInstaller<DIItemInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<ItemDynamicModel>();
            Container.Bind<Item>();
            Container.Bind<ItemSystem>().AsSingle();
            Container.Bind<Inventory>();
        }
    }
}

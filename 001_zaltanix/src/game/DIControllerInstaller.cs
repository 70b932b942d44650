/*
 * Binds the PooledByTypeController assigned in the serialized field as the instance Zenject
 * injects wherever that type is requested.
 */
using Zenject;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.game
{
    public class DIControllerInstaller : MonoInstaller<DIControllerInstaller>
    {
        public PooledByTypeController pooledByTypeController;

        public override void InstallBindings()
        {
            Container.Bind<PooledByTypeController>().FromInstance(pooledByTypeController);
        }
    }
}

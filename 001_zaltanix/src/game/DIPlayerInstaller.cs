/*
 * Registers Player with Zenject so tasks can resolve new Player objects.
 */
using Zenject;

using zaltanix.corebase;

namespace zaltanix.game
{
    public class DIPlayerInstaller : MonoInstaller<DIPlayerInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<Player>();
        }
    }
}

/*
 * Registers one shared GachaSpinSystem instance with the Zenject container for injection.
 */
using zaltanix.gacha;
using Zenject;

namespace zaltanix.game
{
	public class DIGachaInstaller : MonoInstaller<DIGachaInstaller>
	{
		public override void InstallBindings()
		{
			Container.Bind<GachaSpinSystem>().AsSingle();
		}
	}
}

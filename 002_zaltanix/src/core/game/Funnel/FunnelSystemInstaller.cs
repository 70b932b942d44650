/*
 * Creatable installer asset that binds its serialized FunnelSettings and one shared FunnelSystem,
 * resolvable by its own type and all its interfaces.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.Core.Game.Funnel
{
	[CreateAssetMenu(fileName = "FunnelSettingsInstaller", menuName = "Installers/FunnelSettingsInstaller")]
	public class FunnelSystemInstaller : ScriptableObjectInstaller<FunnelSystemInstaller>
	{
		[SerializeField]
		private FunnelSettings _settings;

		public override void InstallBindings()
		{
			Container.BindInstance(_settings).AsSingle();
			Container.BindAllInterfacesAndSelf<FunnelSystem>().To<FunnelSystem>().AsSingle();
		}
	}
}

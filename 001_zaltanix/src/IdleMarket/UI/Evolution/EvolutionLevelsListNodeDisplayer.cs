/*
 * Shows one evolution level in a list as an icon, loading its sprite from the injected asset
 * provider by a name built from the level. The node is marked active or inactive by tweening the
 * icon's scale to 1 or 0.8.
 */
namespace Zaltanix.IdleMarket.UI.Evolution
{
	using Zaltanix.Core.Game.AssetsProviders;
	using DG.Tweening;
	using System.Diagnostics.CodeAnalysis;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;
	
	public class EvolutionLevelsListNodeDisplayer : DisplayerBase<int>
	{
		#region Editor Variables

		[field: SerializeField]
		private Image _icon;

		#endregion Editor Variables

		#region Dependancy Injections
		
		[field: SerializeField, Inject]
		protected IAssetProvider AssetProvider { get; private set; }

		#endregion Dependancy Injections


		#region Methods

		protected override void ShowInternal(int element)
		{
			Sprite iconSprite = AssetProvider.ProvideResourceByName<Sprite>(CreateIconName(element));

			_icon.sprite = iconSprite;
		}

		public void AsActive(float duration = 0.4f)
		{
			_icon.transform.DOScale(1f, duration);
		}

		public void AsInactive(float duration = 0.4f)
		{
			_icon.transform.DOScale(0.8f, duration);
		}

		private static string CreateIconName(int level)
		{
			// For example, level 3 gives "evolution_icon_small_3", which must match a sprite
			// resource name.
			return $"evolution_icon_small_{level}";
		}

		#endregion Methods
	}
}

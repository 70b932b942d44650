/*
 * Rebuilds the runtime object warehouses from the local player's dynamic data and the shared
 * static data, then completes. Each object type follows the same path: take its dynamic model by
 * id, look up its static template by templateId, create and initialize the object, and register it
 * under an id. ResolvePending is called once per type, after that type is registered. Items are
 * built before inventories, because inventories receive the item warehouse. The sales system is
 * refreshed only after every warehouse is filled. InitCharacterWarehouse is public and static, so
 * the character step can run without this task.
 */
using UnityEngine;

using Zenject;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.game
{
	using corebase;
	using corebase.user;
	using buildings;
	using core;
	using core.model.character;
	using inapp;

	public class TaskInitWarehouses : taskmanager.Task
	{

		/// <summary>
		/// The dynamic model bound under the "localplayer" id; every per-player id list iterated
		/// below comes from it.
		/// </summary>
		[Inject (Id = "localplayer")]
		private IGameDynamicModel _gameDynamicModel;

		[Inject]
		private IGameStaticModel _gameStaticModel;

		[Inject]
		private IWarehouse<Building> _buildingWarehouse;

		[Inject]
		private IWarehouse<Character> _characterWarehouse;

		[Inject]
        private IWarehouse<Inventory> _inventoryWarehouse;

		[Inject]
		private IWarehouse<Item> _itemWarehouse;

		[Inject]
        private IWarehouse<Player> _playerWarehouse;

		[Inject]
		private ISalesSystem _salesSystem;

		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Arenas.Arena> _arenasWarehouse;

		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Base.Model.IncrementalSales.IIncrementalSale> _incrementalSalesWarehouse;

		[Inject]
		private Zaltanix.Core.Game.Base.Model.IncrementalSales.IncrementalSaleFactory _incrementalSaleFactory;

		[Inject]
		private ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> _characterFactory;

		[Inject]
		private IWarehouse<ChestModel> _chestWarehouse;

		[Inject]
		private ChestFactory _chestFactory;

		/// <summary>
		/// Buildings, items, inventories and players are resolved through the container so their
		/// own injected fields are filled before Init runs.
		/// </summary>
		[Inject]
		private DiContainer _zenject;

		

		protected override void DoStart ()
		{			
			// Clears earlier contents so a repeated run does not keep stale objects; the character
			// warehouse is cleared inside InitCharacterWarehouse instead.
			_buildingWarehouse.Clear ();
            _inventoryWarehouse.Clear();
            _itemWarehouse.Clear();
            _playerWarehouse.Clear();
			_arenasWarehouse.Clear();


			// The dynamic model supplies per-player state and templateId, and the static model
			// supplies the template for that id.
			foreach (string id in _gameDynamicModel.Buildings)
			{
				BuildingDynamicModel buildingDynamicModel = _gameDynamicModel.GetBuilding(id);
				BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding(buildingDynamicModel.templateId);
				Building building = _zenject.Resolve<Building>();
				building.Init(buildingStaticModel, buildingDynamicModel);
				_buildingWarehouse.Register(id, building);
			}
            _buildingWarehouse.ResolvePending();

            // Items must be registered before the inventory loop, because Inventory.Init is given
            // _itemWarehouse and can look items up in it.
            foreach (string id in _gameDynamicModel.Items)
            {
                ItemDynamicModel itemDynamicModel = _gameDynamicModel.GetItem(id);
                ItemStaticModel itemStaticModel = _gameStaticModel.GetItem(itemDynamicModel.templateId);
                Item item = _zenject.Resolve<Item>();
                item.Init(itemStaticModel, itemDynamicModel);
                _itemWarehouse.Register(id, item);
            }
            _itemWarehouse.ResolvePending();

			foreach (string id in _gameDynamicModel.Inventories)
			{
				InventoryDynamicModel inventoryDynamicModel = _gameDynamicModel.GetInventory(id);
				InventoryStaticModel inventoryStaticModel = _gameStaticModel.GetInventory(inventoryDynamicModel.templateId);
				Inventory inventory = _zenject.Resolve<Inventory>();
				inventory.Init(inventoryStaticModel, inventoryDynamicModel, _itemWarehouse, _gameDynamicModel);
				_inventoryWarehouse.Register(id, inventory);
			}
            _inventoryWarehouse.ResolvePending();

            // Characters come after inventories and before players, and go through the factory
            // rather than the container.
            InitCharacterWarehouse(_gameDynamicModel, _gameStaticModel, _characterWarehouse, _characterFactory);            

			foreach (string id in _gameDynamicModel.Players)
			{
				PlayerDynamicModel playerDynamicModel = _gameDynamicModel.GetPlayer(id);
				Player player = _zenject.Resolve<Player>();
                player.Init(playerDynamicModel);
				_playerWarehouse.Register(id, player);
			}
            _playerWarehouse.ResolvePending();
			
			// Arenas come from static data only, so every arena id in the game data is registered,
			// whatever the player owns.
			foreach (string id in _gameStaticModel.Arenas)
			{
				var arenaStaticModel = _gameStaticModel.GetArena(id);
				var arena = new Zaltanix.Core.Game.Arenas.Arena(arenaStaticModel);
				_arenasWarehouse.Register(id, arena);
			}
			//not resolving pending because arena will be created without references
			_arenasWarehouse.ResolveAllReferences();

			foreach (string id in _gameDynamicModel.IncrementalSales)
			{
				var incrementalSaleDynamicModel = _gameDynamicModel.GetIncrementalSale(id);
				// Ids without a dynamic model are skipped rather than registered empty.
				if(incrementalSaleDynamicModel != null)
				{
					var incrementalSaleModel = _incrementalSaleFactory.Create();
					incrementalSaleModel.AssociateWith(incrementalSaleDynamicModel);

					_incrementalSalesWarehouse.Register(id, incrementalSaleModel);
				}
			}
			_incrementalSalesWarehouse.ResolvePending();			

			// Player chests and free chests share one warehouse; a chest is skipped if its dynamic
			// model or its static template is missing.
			foreach (string id in _gameDynamicModel.PlayerChests)
			{
				var chestDynamicModel = _gameDynamicModel.GetPlayerChest(id);
				if(chestDynamicModel != null)
				{
					var chestStaticModel = _gameStaticModel.GetChest(chestDynamicModel.templateId);
					if(chestStaticModel != null)
					{
						var chestModel = _chestFactory.Create();
						chestModel.Init(chestDynamicModel, chestStaticModel);

						// Registered under the chest's own id rather than the loop id, so a player
						// chest and a free chest with the same id both use that one key.
						_chestWarehouse.Register(chestDynamicModel.id, chestModel);
					}
				}
			}
			
			foreach (string id in _gameDynamicModel.FreeChests)
			{
				var chestDynamicModel = _gameDynamicModel.GetFreeChest(id);
				if(chestDynamicModel != null)
				{
					var chestStaticModel = _gameStaticModel.GetChest(chestDynamicModel.templateId);
					if(chestStaticModel != null)
					{
						var chestModel = _chestFactory.Create();
						chestModel.Init(chestDynamicModel, chestStaticModel);

						_chestWarehouse.Register(chestDynamicModel.id, chestModel);
					}
				}
			}
			// A single ResolvePending covers both chest loops.
			_chestWarehouse.ResolvePending();

			// Runs last, so the sales system sees every warehouse already filled.
			_salesSystem.RefreshWarehouses();

			Complete();
		}

		/// <summary>
		/// Clears the character warehouse, registers each listed character, then registers the main
		/// character separately, and resolves pending references once at the end.
		/// </summary>
		public static void InitCharacterWarehouse(IGameDynamicModel gameDynamicModel, IGameStaticModel gameStaticModel, IWarehouse<Character> characterWarehouse, ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			characterWarehouse.Clear();

			foreach (string id in gameDynamicModel.Characters)
			{
				InitCharacter(gameDynamicModel.GetCharacter(id), gameStaticModel, characterWarehouse, characterFactory);
			}

			InitCharacter(gameDynamicModel.GetMainCharacter(), gameStaticModel, characterWarehouse, characterFactory);
			
			characterWarehouse.ResolvePending();
		}

		/// <summary>
		/// Looks up the static template by the dynamic model's templateId, builds the character
		/// with the factory and registers it under the dynamic model's id.
		/// </summary>
		private static void InitCharacter(CharacterDynamicModel dynamicModel, IGameStaticModel gameStaticModel, IWarehouse<Character> characterWarehouse, ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			CharacterStaticModel staticModel = gameStaticModel.GetCharacter(dynamicModel.templateId);

			Character character = characterFactory.Create(staticModel, dynamicModel);

			characterWarehouse.Register(dynamicModel.id, character);
		}
	}
}

/*
 * Shows the local player's base inventory and equipment in two InventoryWidgets. Initialize
 * fetches the scene's Zenject container, item system, inventory warehouse and "localplayer"
 * dynamic model once, then binds each widget to its inventory on every call. Disabling the menu
 * disables both widgets.
 */
using UnityEngine;

using Zenject;

using Zaltanix.Core.Game.Base.Warehouses;

using zaltanix.corebase;
using zaltanix.ui;

namespace zaltanix.game.ui
{
    public class InventoryMenu : BasicMenu
    {
        public InventoryWidget equipmentWidget;
        public InventoryWidget inventoryWidget;

        private DiContainer _container;

        private ItemSystem _itemSystem;
        private IWarehouse<Inventory> _inventoryWarehouse;
        private IGameDynamicModel _gameDynamicModel;

        /// <summary>
        /// The inventories are looked up by the template ids "PLAYERBASE" and "EQUIPMENT" in the
        /// dynamic model, then fetched from the warehouse by the id found there.
        /// </summary>
        public void Initialize()
        {
            if (this._container == null)
            {
                this._container = Object.FindObjectOfType<SceneContext>().Container;
                this._itemSystem = this._container.Resolve<ItemSystem>();
                this._inventoryWarehouse = this._container.Resolve<IWarehouse<Inventory>>();
                this._gameDynamicModel = this._container.Resolve<IGameDynamicModel>("localplayer");
            }

            InventoryDynamicModel newInventoryDynamicModel = this._gameDynamicModel.GetInventoryByTemplateId("PLAYERBASE");
            Inventory newInventory = this._inventoryWarehouse.Find(newInventoryDynamicModel.id);
            this.inventoryWidget.SetInventory(newInventory);
            this.inventoryWidget.Enable();

            // equipment
            newInventoryDynamicModel = this._gameDynamicModel.GetInventoryByTemplateId("EQUIPMENT");
            newInventory = this._inventoryWarehouse.Find(newInventoryDynamicModel.id);
            this.equipmentWidget.SetInventory(newInventory);
            this.equipmentWidget.Enable();
        }

        /// <summary>
        /// Runs when the menu's GameObject is disabled, switching off both inventory widgets.
        /// </summary>
        void OnDisable()
        {
            this.equipmentWidget.Disable();
            this.inventoryWidget.Disable();
        }
       
    }
}

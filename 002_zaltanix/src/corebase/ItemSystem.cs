using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.coreserver.calls.inventoryService;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.coreserver.calls.buildingservice;
using Zenject;
using System;
using zaltanix.buildings;
using zaltanix.corebase.user;
using System.Collections.Generic;
using UnityEngine;

namespace zaltanix.corebase
{
    /// <summary>
    /// Defines the ItemSystem class. Used to handle items and inventories.
    /// </summary>
    public class ItemSystem
    {
        /// <summary>
        /// Private member. Instance of the UserController class. </summary>
        [Inject]
        private UserController userController;
                
        /// <summary> 
        /// Private member. Instance of the IGameStaticModel interface./// </summary>
        [Inject]
        private IGameStaticModel _gameStaticModel;

        /// <summary> 
        /// Private member. Instance of the IGameDynamicModel interface./// </summary>
        [Inject(Id = "localplayer")]
        private IGameDynamicModel _gameDynamicModel;

        /// <summary> 
        /// Private member. Instance of the Zenject.DiContainer interface./// </summary>
        [Inject]
        private DiContainer _zenject;

        /// <summary> 
        /// Private member. Instance of the IWarehouse of type Item class. /// </summary>
        [Inject]
        private IWarehouse<Item> _itemWarehouse;

        /// <summary> 
        /// Private member. Instance of the IWarehouse of type Inventory class. /// </summary>
        [Inject]
        private IWarehouse<Inventory> _inventoryWarehouse;

        /// <summary> 
        /// Private member. Instance of the IMessageBusGlobalSubscriber interface. /// </summary>
        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        /// <summary> 
        /// Private member. Instance of the ServerTimeController class. /// </summary>
        [Inject]
        private ServerTimeController _serverTime;

        /// <summary>
        /// Creates a new item object using the template id parameter.
        /// </summary>
        /// <param name="templateId"> Template ID. </param>
        /// <returns>Returns an instance of the new item.</returns>
        public Item CreateNewItem(string templateId)
        {
            // Comes from the container, so any bindings for the dynamic model apply before the
            // template id is set.
            ItemDynamicModel itemDynamicModel = _zenject.Resolve<ItemDynamicModel>();
            itemDynamicModel.templateId = templateId;

            string id = "";
            // Draws ids until one is not already in the dynamic model, so a new item never
            // overwrites an existing one.
            do
            {
                id = RandomIdGenerator.GenerateNewId();
            }
            while (_gameDynamicModel.GetItem(id) != null);

            itemDynamicModel.id = id;

            ItemStaticModel templateData = _gameStaticModel.GetItem(templateId);

            Item item = _zenject.Resolve<Item>();
            // Items read these arrays without a null check, so a new item starts with empty arrays
            // instead.
            if (itemDynamicModel.stats_modified == null)
            {
                itemDynamicModel.stats_modified = new string[0];
            }

            if (itemDynamicModel.stats_modified_values == null)
            {
                itemDynamicModel.stats_modified_values = new string[0];
            }

            item.Init(templateData, itemDynamicModel);
            // A new item always starts as a single unit, whatever the stack size of its template.
            item.Quantity = 1;

            return item;
        }

        /// <summary>
        /// Performs common server and client validations on the craft call on the item system.
        /// </summary>
        /// <param name="item"> Instance of the Item class. </param>
        /// <param name="resorucesInventory"> Instance of the Inventory class. Where is the material to be used by the crafting. </param>
        /// <param name="OnFinish"> Callback of crafting. </param>
        /// <returns>Returns an error code.</returns>
        public int CraftItem(Item item, Inventory resorucesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {
            return doCraftItem(item.Id, item.TemplateId, resorucesInventory, OnFinish, quantity);
        }

        /// <summary>
        /// Performs common server and client validations on the craft call on the item system.
        /// </summary>
        /// <param name="item"> Instance of the Item class. </param>
        /// <param name="resorucesInventory"> Instance of the Inventory class. Where is the material to be used by the crafting. </param>
        /// <param name="OnFinish"> Callback of crafting. </param>
        /// <returns>Returns an error code.</returns>
        public int CraftItem(string templateId, Inventory resorucesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {
            // Reuses an existing stack of the same template if there is one; with none, itemId is
            // null and a new item is created.
            string itemId = resorucesInventory.GetitemByTemplate(templateId)?.Id;
            return doCraftItem(itemId, templateId, resorucesInventory, OnFinish, quantity);
        }

        /// <summary>
        /// Performs common server and client validations on the craft call on the item system.
        /// </summary>
        /// <param name="item"> Instance of the Item class. </param>
        /// <param name="resourcesInventory"> Instance of the Inventory class. Where is the material to be used by the crafting. </param>
        /// <param name="callback"> Callback of crafting. </param>
        /// <returns>Returns an error code.</returns>
        public virtual int doCraftItem(string itemId, string templateId, Inventory resourcesInventory, Action<bool> OnFinish = null, int quantity = 1)
        {
            Item item = null;

            //Checks if the item is in the warehouse, if not, create a new one, and validate if everything is ok
            item = FinItemValidInstance(itemId, templateId, item);
            if (item == null)
                return ErrorCodes.ItemsInvalidInstanceId; //Error could not find item in warehouse

            //Check if there are enough resources
            if (!(userController.GetResourceAmount(item.GetCraftingCurrency()) >= item.GetCraftingCost()))
            {
                return ErrorCodes.ItemsCraftingNotEnoughResources; //Error could not craft item, not enough resources
            }



            //Check if the materials to craft the item are in the inventory
            string[] craftingMaterials = item.Template.CraftingMaterials;
            int[] craftingAmount = item.Template.CraftingAmount;

            // A first material entry that contains "none" in any letter case marks the template as
            // not craftable.
            if (craftingMaterials[0].ToLower().Contains("none"))
                return ErrorCodes.ItemsInvalidOperation; //Invalid operation, item cannot be crafted

            //Checks validation for crafting
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);

                if (material == null)
                {
                    return ErrorCodes.ItemsSourceItemNotFound; //Item could not be found
                }

                if (material.Quantity < craftingAmount[i])
                {
                    return ErrorCodes.ItemsCraftingInsufficientItems; //Error could not craft item, not enough resources for crafting
                }
            }

            // With no room for the item nothing is spent.
            if (!resourcesInventory.CanStoreItem(item))
                return ErrorCodes.InventoryInvalidSlot;

            // The currency is spent once every check above has passed.
            int spentResourcesQuantity = item.GetCraftingCost();
            userController.AddResourceAmount(item.GetCraftingCurrency(), -spentResourcesQuantity);

            //Client validations
            Dictionary<string, int> usedMaterials = new Dictionary<string, int>();
            //Creates a dictionary of used materials
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                int amountUsed = craftingAmount[i];

                // For example, 5 ore with a need of 3 leaves 2; a stack that reaches 0 is taken
                // out of the inventory.
                material.Quantity -= amountUsed;

                if (material.Quantity == 0)
                {
                    resourcesInventory.Remove(material);
                }

                // Records what is left, not what was used; a template that lists the same material
                // twice throws here on the duplicate key.
                usedMaterials.Add(material.Id, material.Quantity);
            }

            //Checks validation of the inventory
            //if you have the same item, it may give you an error
            if (resourcesInventory.CanStoreItem(item))
            {
                resourcesInventory.AddItem(item);
            }


            var slot = resourcesInventory.GetSlotPostion(item);


            //create the server transaction
            int time = _serverTime.GetServerTimestamp();
            // The server is told only the template, item id, inventory and quantity; spent
            // resources and materials are not sent.
            CallCraftItem call = _zenject.Resolve<CallCraftItem>();
            call.Time = time;
            call.StaticItemId = item.TemplateId;
            call.DynamicItemId = item.Id;
            call.TargetInventory = resourcesInventory.Id;
            call.Quantity = quantity;
            call.Call(
                 (CallBase) => {
                     if (OnFinish != null)
                     {
                         OnFinish(true);
                     }
                 },

                 (CallBase callObject) =>
                {
                    //error de red
                    SendSyncErrorEvent(callObject.errorCode);
                    if (OnFinish != null)
                    {
                        OnFinish(false);
                    }
                }
            );

            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Ensures that the item object's instance is created and can be used
        /// </summary>
        /// <param name="item"> Item class. </param>
        /// <param name="templateId"> Template ID. </param>
        /// <param name="itemId"> Item ID. </param>
        /// <returns>Returns an instance of the item ready to use.</returns>
        public Item FinItemValidInstance(string itemId, string templateId, Item item)
        {
            // A null id skips the lookup and always creates a new item from the template.
            if (itemId != null)
            {
                item = _itemWarehouse.Find(itemId);
            }

            if (item == null)
            {
                item = CreateNewItem(templateId);
                _gameDynamicModel.SetItem(item.Id, item.Data);
                _itemWarehouse.Register(item.Id, item);
            }

            return item;
        }

        /// <summary>
        /// Validates if the following conditions are correct. 
        /// Prevent cheating on the client and validate data when coming from the server.
        /// </summary>
        /// <param name="TemplateId"> Template ID. </param>
        /// <param name="usedMaterials"> ID's Crafted Materials Used. </param>
        /// <param name="resourceAmount"> Amount of Resources. </param>
        /// <param name="slotPostion"> Slot Position. </param>
        /// <returns>Returns a flag to verify the information recieved.</returns>
        private bool ValidateCraftItem(string TemplateId, Dictionary<string, int> usedMaterials, Inventory resourcesInventory, int newResourceAmount, int slotPostion)
        {
            // Meant to compare the state after crafting with the server result: the resource total
            // and each material's remaining quantity.
            Item item = resourcesInventory.GetitemByTemplate(TemplateId);

            //Sanity check if everything is ok.
            if (item == null)
            {
                Debug.Log("#ItemSystem#  null item " + TemplateId);
                return false;
            }
            //Resource change
            if (newResourceAmount != userController.GetResourceAmount(item.GetCraftingCurrency()))
            {
                Debug.Log("#ItemSystem#  resource amount not match -->" + item.GetCraftingCurrency());
                return false;
            }

            string[] craftingMaterials = item.Template.CraftingMaterials;

            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);

                // A material that was used up and removed gives null here, so the check fails.
                if (material == null || material.Quantity != usedMaterials[material.Id])
                {
                    Debug.Log("#ItemSystem#  item quantity not match -> " + craftingMaterials[i]);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Performs validations on the server and client to perform move or swap operations.
        /// </summary>
        /// <param name="sourceInventoryId">Source inventory ID.</param>
        /// <param name="sourceSlotId">Source slot ID.</param>
        /// <param name="targetInventoryId">Target inventory ID.</param>
        /// <param name="targetSlotId">Target slot ID.</param>
        /// <returns> Returns an integer validating the work performed.</returns>
        public int MoveOrSwap(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId)
        {
            // The same inventory on both sides is a swap inside one inventory; otherwise the item
            // moves across inventories.
            if (sourceInventoryId == targetInventoryId)
            {
                return Swap(sourceInventoryId, sourceSlotId, targetSlotId);
            }

            return Move(sourceInventoryId, sourceSlotId, targetInventoryId, targetSlotId);
        }
                
        /// <summary>
        /// Moves items from one inventory to another.
        /// </summary>
        /// <param name="sourceInventoryId"> Source inventory ID. </param>
        /// <param name="sourceSlotId"> Source slot ID. </param>
        /// <param name="targetInventoryId"> Target inventory ID. </param>
        /// <param name="targetSlotId"> Target slot ID. </param>
        /// <returns> Returns true if operation has been succesfull. </returns>
        public int Move(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId)
        {
            Inventory sourceInventory = _inventoryWarehouse.Find(sourceInventoryId);

            if (sourceInventory == null)
            {
                return ErrorCodes.InventoryInvalidInstanceId;  //Error could not find source inventory
            }


            Inventory targetInventory = _inventoryWarehouse.Find(targetInventoryId);

            if (targetInventory == null)
            {
                return ErrorCodes.InventoryInvalidInstanceId; //Error could not find target inventory
            }


            Item item = sourceInventory.GetItemBySlotPosition(sourceSlotId);

            if (item == null)
            {
                return ErrorCodes.InventoryInvalidSlot; //Error could not find source item
            }

            if (item.Quantity <= 0)
            {
                return ErrorCodes.ItemsNoQuantity;//Error quantity is 0
            }


            //Removes slot
            Slot outSlot = sourceInventory.Data.GetSlotByPosition(sourceSlotId);
            // Slot.NullSlot is the shared "no slot" marker, so it is compared by reference and
            // never removed.
            if (outSlot != Slot.NullSlot)
            {
                sourceInventory.Remove(outSlot);
            }
            
            //Swaps positions
            Item targetItem = targetInventory.GetItemBySlotPosition(targetSlotId);
            // An occupied target sends its item back to the emptied source slot, so a move into a
            // filled slot becomes an exchange.
            if (targetItem != null)
            {
                sourceInventory.AddItemAtSlot(sourceSlotId, targetItem);
            }

            targetInventory.AddItemAtSlot(targetSlotId, item);

            //For validation
            string sourceItemId = item.Id;
            string targetItemId = null;

            if (targetItem != null)
            {
                targetItemId = targetItem.Id;

            }


            // Saves the state this client expects, so ValidateMove can compare it with the data
            // after the server reply.
            sourceInventory.SetOrRemoveSlot(sourceSlotId, targetItemId); //source inventori suelta o pone el slot del objeto antiguo
            targetInventory.SetOrRemoveSlot(targetSlotId, sourceItemId);//target inventory setea el nuevo slot de la posicion donde fue movido. 
            // An item that leaves or enters an inventory affecting its owner changes the owner's
            // equipment: the characters are made again from the data.
            if (sourceInventory.IsOwnerAffected || targetInventory.IsOwnerAffected)
            {
                zaltanix.game.TaskInitWarehouses.InitCharacterWarehouse(_gameDynamicModel, _gameStaticModel, _zenject.Resolve<IWarehouse<zaltanix.core.model.character.Character>>(),
                    _zenject.Resolve<zaltanix.core.model.character.ICharacterFactory<zaltanix.core.model.character.Character, zaltanix.core.model.character.CharacterStaticModel, zaltanix.core.model.character.CharacterDynamicModel>>());
            }
            int time = _serverTime.GetServerTimestamp();

            //Create server request
            CallMove call = _zenject.Resolve<CallMove>();

            call.Time = time;
            call.SourceInventoryId = sourceInventoryId;
            call.SoruceSlotID = sourceSlotId.ToString();
            call.TargetInventoryId = targetInventoryId;
            call.TargetSlotID = targetSlotId.ToString();

            call.Call(
                (CallBase callObject) =>
                {
                    //Validates that the inventory was moved.
                    if (!ValidateMove(sourceInventoryId, sourceSlotId, targetInventoryId, targetSlotId, sourceItemId, targetItemId))
                    {
                        SendSyncErrorEvent(callObject.errorCode);
                    }
                },

                (CallBase callObject) =>
                {
                    //error de red
                    SendSyncErrorEvent(callObject.errorCode);
                }
            );
            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Validates the information regarding the movement of an inventory.
        /// </summary>
        /// <param name="sourceInventoryId">Source inventory ID.</param>
        /// <param name="sourceSlotId">Source slot ID.</param>
        /// <param name="targetInventoryId">Target inventory ID.</param>
        /// <param name="targetSlotId">Target slot ID.</param>
        /// <param name="sourceItemId"> Source item ID. </param>
        /// <param name="targetItemId"> Target item ID. </param>
        /// <returns>Returns a boolean with the information.</returns>
        private bool ValidateMove(string sourceInventoryId, int sourceSlotId, string targetInventoryId, int targetSlotId, string sourceItemId, string targetItemId)
        {
            //Sanity validations
            InventoryDynamicModel sourceInventoryData = _gameDynamicModel.GetInventory(sourceInventoryId);

            if (sourceInventoryData == null)
            {
                return false;
            }

            InventoryDynamicModel targetInventoryData = _gameDynamicModel.GetInventory(targetInventoryId);

            if (targetInventoryData == null)
            {
                return false;
            }

            //nulifyng source inventory when targetitem null
            Slot temSlot = sourceInventoryData.GetSlotByPosition(sourceSlotId);

            // A null target item means the source slot should now be empty; any other item, or a
            // wrong one, means the data is out of sync.
            if (string.IsNullOrEmpty(targetItemId) && temSlot != Slot.NullSlot)
            {
                return false;
            }
            else if (!string.IsNullOrEmpty(targetItemId) && (temSlot == Slot.NullSlot || temSlot.itemId != targetItemId))
            {
                return false;
            }

            //nulifyng target inventory when sourceitem null
            temSlot = targetInventoryData.GetSlotByPosition(targetSlotId);
            // The same rule for the target slot, which should now hold the moved item.
            if (string.IsNullOrEmpty(sourceItemId) && temSlot != Slot.NullSlot)
            {
                return false;
            }
            else if (!string.IsNullOrEmpty(sourceItemId) && (temSlot == Slot.NullSlot || temSlot.itemId != sourceItemId))
            {
                return false;
            }

            //item moved
            return true;
        }

        /// <summary>
        /// Swaps the positions of items in the inventory.
        /// </summary>
        /// <param name="inventoryId"> Inventory ID. </param>
        /// <param name="sourceSlotId"> Source Slot ID. </param>
        /// <param name="targetSlotId"> Target Slot ID. </param>
        /// <returns> Integer depending of this results. </returns>
        public int Swap(string inventoryId, int sourceSlotId, int targetSlotId)
        {
            Inventory inventory = _inventoryWarehouse.Find(inventoryId);
            if (inventory == null)
            {
                return ErrorCodes.InventoryInvalidInstanceId; //Error could not find inventory in warehouse
            }

            Item item = inventory.GetItemBySlotPosition(sourceSlotId);
            if (item == null)
            {
                return ErrorCodes.InventoryInvalidSlot; //Error could not find source item ItemsCannotFindSourceItem
            }

            // Stacks with no quantity left cannot be swapped, just as they cannot be moved.
            if (item.Quantity <= 0)
            {
                return ErrorCodes.ItemsNoQuantity;//Error quantity is 0
            }

            Item targetItem = inventory.GetItemBySlotPosition(targetSlotId);

            // The target may be empty; then nothing is placed in the source slot here, and the
            // data model is set in the next step.
            if (targetItem != null)
                inventory.AddItemAtSlot(sourceSlotId, targetItem);
            inventory.AddItemAtSlot(targetSlotId, item);

            //For validation
            string sourceItemId = item.Id;
            string targetItemId = null;

            if (targetItem != null)
            {
                targetItemId = targetItem.Id;
            }

            // A null targetItemId clears the source slot, so swapping into an empty slot is a
            // plain move.
            inventory.Data.SetOrRemoveSlot(sourceSlotId, targetItemId);
            inventory.Data.SetOrRemoveSlot(targetSlotId, sourceItemId);
            int time = _serverTime.GetServerTimestamp();

            CallSwap call = _zenject.Resolve<CallSwap>();
            call.Time = time;
            call.SourceInventoryId = inventoryId;
            call.SoruceSlotID = sourceSlotId.ToString();
            call.TargetSlotID = targetSlotId.ToString();

            call.Call(
                (CallBase callObject) =>
                {
                    //Sync
                    if (!ValidateSwap(inventoryId, sourceSlotId, targetSlotId, sourceItemId, targetItemId))
                    {
                        SendSyncErrorEvent(callObject.errorCode);
                    }
                },

                (CallBase callObject) =>
                {
                    //error de red
                    SendSyncErrorEvent(callObject.errorCode);
                }
            );
            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Validates the information regarding the swap of an inventory.
        /// </summary>
        /// <param name="inventoryId">Source inventory ID.</param>
        /// <param name="sourceSlotId">Source slot ID.</param>
        /// <param name="targetSlotId">Target slot ID.</param>
        /// <param name="sourceItemId"> Source item ID. </param>
        /// <param name="targetItemId"> Target item ID. </param>
        /// <returns>Returns a boolean with the information.</returns>
        private bool ValidateSwap(string inventoryId, int sourceSlotId, int targetSlotId, string sourceItemId, string targetItemId)
        {
            //Sanity validations
            InventoryDynamicModel inventoryData = _gameDynamicModel.GetInventory(inventoryId);

            if (inventoryData == null)
            {
                return false;
            }

            Slot temSlot = inventoryData.GetSlotByPosition(sourceSlotId);

            if (string.IsNullOrEmpty(targetItemId) && temSlot != Slot.NullSlot)
            {
                return false;
            }
            else if (!string.IsNullOrEmpty(targetItemId) && (temSlot == Slot.NullSlot || temSlot.itemId != targetItemId))
            {
                return false;
            }

            temSlot = inventoryData.GetSlotByPosition(targetSlotId);
            if (string.IsNullOrEmpty(sourceItemId) && temSlot != Slot.NullSlot)
            {
                return false;
            }
            else if (!string.IsNullOrEmpty(sourceItemId) && (temSlot == Slot.NullSlot || temSlot.itemId != sourceItemId))
            {
                return false;
            }

            //item moved
            return true;
        }

        /// <summary>
        /// Removes an item from the inventory.
        /// </summary>
        /// <param name="inventoryId"> Source inventory ID. </param>
        /// <param name="sourceSlotId"> Source slot ID. </param>
        /// <param name="quantity"> Quantity to remove. </param>
        /// <returns> Returns a integer depending the result. </returns>
        public int Remove(string inventoryId, int slotId, int quantity)
        {
            Inventory inventory = _inventoryWarehouse.Find(inventoryId);
            int quantityLeft;

            if (inventory == null)
            {
                return ErrorCodes.InventoryInvalidInstanceId;  //Error could not find inventory in warehouse
            }

            Item item = inventory.GetItemBySlotPosition(slotId);
            if (item == null)
            {
                return ErrorCodes.InventoryInvalidSlot; //Error could not find item to be removed from inventory
            }

            // A quantity larger than the stack is refused; a request equal to the stack clears the
            // whole slot.
            if (item.Quantity < quantity)
            {
                return ErrorCodes.ItemsNoQuantity;//No quantity to be removed
            }

            quantityLeft = 0;
            //Source item id for validation

            string itemId = item.Id;
            // Removing the whole stack clears the slot and keeps quantityLeft at 0, which
            // ValidateRemove reads as "slot must be empty".
            if (item.Quantity == quantity)
            {
                inventory.RemoveSlot(slotId);
            }
            else
            {
                item.Quantity -= quantity;
                // For example, removing 3 from a stack of 10 leaves 7, the quantity the server
                // result must show.
                quantityLeft = item.Quantity;
            }
            int time = _serverTime.GetServerTimestamp();

            CallRemove call = _zenject.Resolve<CallRemove>();
            call.Time = time;
            call.SourceInventoryId = inventoryId;
            call.ItemId = itemId;
            call.Quantity = quantity;
            call.Call(
                (CallBase callObject) =>
                {
                    if (!ValidateRemove(inventoryId, slotId, itemId, quantityLeft))
                    {
                        SendSyncErrorEvent(callObject.errorCode);
                    }
                },

                (CallBase callObject) =>
                {
                    //error de red
                    SendSyncErrorEvent(callObject.errorCode);
                }
            );
            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Validates the information on the remove inventory operation.
        /// </summary>
        /// <param name="inventoryId">Source inventory ID</param>
        /// <param name="slotId">Source slot ID.</param>
        /// <param name="itemId">Item ID.</param>
        /// <param name="quantityLeft">Quantity Left.</param>
        /// <returns> Boolean depending the result.</returns>
        private bool ValidateRemove(string inventoryId, int slotId, string itemId, int quantityLeft)
        {
            //Sanity validations
            InventoryDynamicModel inventoryData = _gameDynamicModel.GetInventory(inventoryId);

            if (inventoryData == null)
            {
                return false;
            }

            Slot temSlot = inventoryData.GetSlotByPosition(slotId);

            // A quantity of 0 expects an empty slot; a larger quantity expects the same item with
            // exactly that quantity.
            if (quantityLeft == 0 && temSlot != Slot.NullSlot)
            {
                return false;
            }
            else if (quantityLeft > 0 && (temSlot == Slot.NullSlot || temSlot.itemId != itemId))
            {
                return false;
            }
            else if (quantityLeft > 0)
            {
                ItemDynamicModel data = _gameDynamicModel.GetItem(itemId);

                if (data == null || data.quantity != quantityLeft)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Performs improvements of the item on the server and client.
        /// </summary>
        /// <param name="itemId">Item ID.</param>
        /// <param name="callback"> Callback. </param>
        /// <returns>Returns an integer of this operation results.</returns>
        public int ImproveItem(string itemId, Inventory resourcesInventory, Action<bool> callback = null)
        {
            Item item = _itemWarehouse.Find(itemId);

            if (item == null)
            {
                return ErrorCodes.ItemsInvalidInstanceId; //Error could not find item in warehouse
            }



            string[] craftingMaterials = item.Template.CraftingMaterials;
            int[] craftingAmount = item.Template.CraftingAmount;

            // Improving uses the same recipe arrays as crafting, so "none" also blocks upgrades.
            if (craftingMaterials[0].ToLower().Contains("none"))
                return ErrorCodes.ItemsInvalidOperation; //Invalid operation, item cannot be improved

            //Checks validation for crafting
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);

                if (material == null)
                {
                    return ErrorCodes.ItemsSourceItemNotFound; //Item could not be found
                }

                if (material.Quantity < craftingAmount[i])
                {
                    return ErrorCodes.ItemsCraftingInsufficientItems; //Error could not craft item, not enough resources for crafting
                }
            }

            //Client validations
            Dictionary<string, int> usedMaterials = new Dictionary<string, int>();
            //Creates a dictionary of used materials
            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);
                int amountUsed = craftingAmount[i];

                // Unlike crafting, a stack that reaches 0 here stays in the inventory, and no
                // currency is spent.
                material.Quantity -= amountUsed;
                usedMaterials.Add(material.Id, material.Quantity);
            }

            // The level rises locally before the server replies and is not rolled back if the call
            // fails.
            item.LevelUp();
            int newItemLevel = item.Level;
            int time = _serverTime.GetServerTimestamp();

            CallImproveItem call = _zenject.Resolve<CallImproveItem>();
            call.Time = time;
            call.DynamicItemId = itemId;

            call.Call(
                 (CallBase a) =>
                 {
                     if (callback != null)
                     {
                         callback(true);
                     }
                 },
                (CallBase callObject) =>
                {
                    if (callback != null)
                    {
                        callback(false);
                    }

                    //error de red
                    SendSyncErrorEvent(callObject.errorCode);
                }
            );
            return ErrorCodes.ItemsNone;
        }

        /// <summary>
        /// Validates the information on the Improved item operation.
        /// </summary>
        /// <param name="itemId">Item ID.</param>
        /// <param name="newLevel"> New Level. </param>
        /// <param name="usedMaterials"> Used Materials. </param>
        /// <returns> Boolean depending the result.</returns>
        private bool ValidateImproveItem(string itemId, int newLevel, Dictionary<string, int> usedMaterials, Inventory resourcesInventory)
        {
            Item item = _itemWarehouse.Find(itemId);

            // Throws when the item is not in the warehouse, because the result is not
            // null-checked.
            if (item.Level != newLevel)
            {
                return false;
            }

            string[] craftingMaterials = item.Template.CraftingMaterials;

            for (int i = 0; i < craftingMaterials.Length; i++)
            {
                Item material = resourcesInventory.GetitemByTemplate(craftingMaterials[i]);

                if (material == null || material.Quantity != usedMaterials[material.Id])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends out a notification by triggering the SyncErrorEvent when there is a mismatch between client and server.
        /// </summary>
        /// <param name="errorCode">Server error code.</param>
        public void SendSyncErrorEvent(int errorCode)
        {
            _messageBus.Notify(new SyncErrorEvent(errorCode));
        }
    }
}

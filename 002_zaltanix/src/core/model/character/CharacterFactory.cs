/*
 * Builds a Character from a template and saved data, resolving each inventory id through the
 * inventory warehouse and keying the found inventories by template id; ids the warehouse cannot
 * find are skipped.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using System.Collections.Generic;
using Zenject;

namespace zaltanix.core.model.character {
	public class CharacterFactory : ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> {

		[Inject] private IGameStaticModel gameModel;
		[Inject] IWarehouse<Inventory> inventoryWarehouse;

		public Character Create(CharacterStaticModel template, CharacterDynamicModel data) {

			Dictionary<string, Inventory> inventories = new Dictionary<string, Inventory>();

			foreach (string invID in data.inventories) {
				Inventory inv = inventoryWarehouse.Find(invID);
				if (inv != null) {
					// Dictionary.Add throws if two found inventories share a template id.
					inventories.Add(inv.TemplateId, inv);
				}
			}
			return new Character(template, data, gameModel.GetLeveling(), inventories);
		}
	}
}

/*
 * Serializable inventory template. The entries of size and upgrade_cost are selected by the
 * inventory's level.
 */
using System;

namespace zaltanix.corebase
{
	[Serializable]
	public class InventoryStaticModel
	{
		public string id;

		public bool affect_owner;

		public int[] size;

		public string upgrade_resource;

		public int[] upgrade_cost;

		public string[] slot_groups;
	}
}

/*
 * Serializable definition of an in-app offer that grants up to three resource and amount pairs. It
 * has index-based accessors for the pairs and a membership test over its list of warehouses to
 * fill.
 */
using System;

namespace zaltanix.corebase
{
	[Serializable]
	public class InAppStaticModel
	{
		public string id;

		public int pseudoprice;

		public string code;

		public string sku;

		public string resource1;

		public int amount1;

		public string resource2;

		public int amount2;

		public string resource3;

		public int amount3;

		public string gacha;

		public string event_name;

		public bool show_in_shop;

		public string featured;

		public string icon;

		public int category_id;

		public string[] fill_warehouses;

		/// <summary>
		/// Counts up to the highest pair in use and treats exactly "-" as unused. For example,
		/// resource1 "x", resource2 "-", resource3 "-" gives 1. An unused resource2 below a used
		/// resource3 still gives 3.
		/// </summary>
		public int GetResourcesCount()
		{
			if (resource3 != "-")
			{
				return 3;
			}
			if (resource2 != "-")
			{
				return 2;
			}
			if (resource1 != "-")
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Indexes 0 to 2 map to resource1 through resource3. Any other index returns null here and
		/// 0 from GetResourceAmount.
		/// </summary>
		public string GetResourceType(int index)
		{
			switch (index)
			{
			case 0:
				return resource1;
			case 1:
				return resource2;
			case 2:
				return resource3;
			default:
				return null;
			}
		}

		public int GetResourceAmount(int index)
		{
			switch (index)
			{
			case 0:
				return amount1;
			case 1:
				return amount2;
			case 2:
				return amount3;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Linear search that needs fill_warehouses to be non-null, because reading Length on null
		/// throws.
		/// </summary>
		public bool IsWarehouseFilled(string resourceName)
		{
			string[] array = fill_warehouses;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == resourceName)
				{
					return true;
				}
			}
			return false;
		}
	}
}

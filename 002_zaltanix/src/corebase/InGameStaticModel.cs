/*
 * Plain serializable record that pairs a resource and amount with a result resource and amount,
 * plus code, gacha and event name strings.
 */
using System;

namespace zaltanix.corebase
{
	[Serializable]
	public class InGameStaticModel
	{
		public string id;

		public string code;

		public string resource;

		public int amount;

		public string result_resource;

		public int amount_result;

		public string gacha;

		public string event_name;
	}
}

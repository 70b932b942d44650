/*
 * Holds a bus's id and the number of people it carries, both fixed at construction.
 */
namespace Zaltanix.IdleMarket.Boosters.Bus
{
	public class BusBoosterModel
	{
		public readonly string Id;
		public readonly int PeopleInsideCount;

		public BusBoosterModel(string id, int peopleInsideCount)
		{
			this.Id = id;
			this.PeopleInsideCount = peopleInsideCount;
		}
	}
}

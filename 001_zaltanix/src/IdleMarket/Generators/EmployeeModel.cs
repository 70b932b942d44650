/*
 * Holds the mutable state of one employee, which its controller reads and writes: the current
 * phase, the fixed slot Index, the search and production timers, the arrival flag and the customer
 * being served.
 */
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Generators
{
	public class EmployeeModel
	{
		public enum ePhase { NONE, WAITING_TO_SEARCH, READY, WAIT_PEOPLE_TO_ARRIVE, PRODUCING }
		public ePhase phase;
		public int Index { get; private set; }
		public float nextTimeSearch;
		public bool remainingCustomersToArrive;
		public float timeToEndProduction;
		public Zaltanix.IdleMarket.People.PeopleController peopleDispatching;

		public EmployeeModel(int index)
		{
			Index = index;
		}

		public void StartSearching()
		{
			phase = ePhase.WAITING_TO_SEARCH;
		}
	}
}

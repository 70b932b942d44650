/*
 * Queues calls; GetNextCallToProcess hands out the next one to process.
 */
using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.engine {
	public interface IWebCallScheduler {
		void AddRequest(CallBase callToEnqueue);
		CallBase GetNextCallToProcess();
		void Clear();
	}
}

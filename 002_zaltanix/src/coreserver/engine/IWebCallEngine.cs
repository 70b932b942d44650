/*
 * Contract for engines that accept server calls and can be started and stopped.
 */
using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.engine {
    public interface IWebCallEngine
    {
		void AddNewCall(CallBase newCall);
		void InitEngine();
		void Stop();
	}
}

/*
 * Holds pending calls in one FIFO queue per priority and hands them out urgent first, then normal.
 */
using System.Collections;
using System.Collections.Generic;
using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.engine {
	public class WebCallDefaultScheduler : IWebCallScheduler {

		protected Dictionary<CallBase.ePriority, Queue<CallBase>> queue = new Dictionary<CallBase.ePriority, Queue<CallBase>>();
		/// <summary>
		/// GetNextCallToProcess reads only these two priorities; calls queued under any other
		/// priority stay in their queue.
		/// </summary>
		protected CallBase.ePriority[] priorityOrder = { CallBase.ePriority.PRIORITY_URGENT, CallBase.ePriority.PRIORITY_NORMAL };

		public void AddRequest(CallBase callToEnqueue) {
			if (!queue.ContainsKey(callToEnqueue.priority)) {
				queue.Add(callToEnqueue.priority, new Queue<CallBase>());
			}

			queue[callToEnqueue.priority].Enqueue(callToEnqueue);
		}

		/// <summary>
		/// Returns null when both queues are empty or absent.
		/// </summary>
		public CallBase GetNextCallToProcess() {
			for (int i = 0; i < priorityOrder.Length; i++) {
				CallBase.ePriority pri = priorityOrder[i];
				if (queue.ContainsKey(pri) && queue[pri].Count > 0) {
					return queue[pri].Dequeue();
				}
			}
			return null;
		}

		/// <summary>
		/// Empties each queue but keeps its key, so later adds reuse the same queue.
		/// </summary>
		public void Clear() {
			foreach (var item in queue) {
				item.Value.Clear();
			}
		}
	}
}

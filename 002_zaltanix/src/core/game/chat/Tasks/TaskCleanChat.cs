/*
 * Disposes ChatController, dropping its bus subscription and message history, then completes
 * immediately.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.core.game.chat.Tasks {
	public class TaskCleanChat : Task {

		[Inject] ChatController _chatController;

		protected override void DoStart() {
			_chatController.Dispose();
			Complete();
		}
	}
}

/*
 * Registers a global-bus listener for server call errors and completes at once. The listener stays
 * registered after the task ends, and it calls the restart manager whenever an error carries the
 * session-not-found code.
 */
using zaltanix;
using zaltanix.kernel;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Server.Engine.Events;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskRestartOnSessionLost : Task
    {
        [Inject] private RestartManager _restartManager;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        protected override void DoStart()
        {
            // Unsubscribing first keeps a repeated run of this task from registering the same
            // handler twice.
            _messageBus.UnSubscribeFromGlobalBus<CallServerErrorEvent>(OnServerErrorEvent);
            _messageBus.SubscribeToGlobalBus<CallServerErrorEvent>(OnServerErrorEvent);
            
            Complete();
        }

        private void OnServerErrorEvent(IMessageBusEvent message)
        {
            // The cast relies on the bus only delivering CallServerErrorEvent messages to this
            // subscription.
            var serverErrorEvent = (CallServerErrorEvent)message;
            
            if (serverErrorEvent.ErrorCode == ErrorCodes.ResultSessionNotFound)
            {
                _restartManager.Restart();
            }
        }
    }
}

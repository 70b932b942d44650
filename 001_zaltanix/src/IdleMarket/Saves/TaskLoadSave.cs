/*
 * Task step that starts loading the market's save. Complete is passed as the load callback, so the
 * task finishes only when SaveSystem.Load invokes it.
 */
using Zenject;
using zaltanix.corebase.user;
using Zaltanix.Kernel;

namespace Zaltanix.IdleMarket.Saves
{
    public class TaskLoadSave : zaltanix.taskmanager.Task
    {
        [Inject]
        private SaveSystem _saveSystem;

        [Inject(Id = "localplayer")]
        private UserModel _userModel;

        [Inject]
        private IMessageBusGlobalSubscriber _messageBus;

        private void CreateStartSave()
        {

        }

        /// <summary>
        /// Completes once the market's save is loaded (or found missing).
        /// </summary>
        protected override void DoStart()
        {
            _saveSystem.Load(Complete);
        }
    }
}

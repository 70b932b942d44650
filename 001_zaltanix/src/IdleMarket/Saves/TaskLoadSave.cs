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
        /// Completes inside DoStart itself, without loading or creating any save.
        /// </summary>
        protected override void DoStart()
        {
            Complete();
        }
    }
}

/*
 * Task that receives its user controller, local player model and main container through injection
 * and completes as soon as it starts.
 */
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskInitControllers : Task
    {
        [Inject] private UserController userController;

        [Inject(Id = "localplayer")] private UserModel player;

        [Inject(Id = "MainContainer")] private DiContainer container;


        protected override void DoStart()
        {
            Complete();
        }
    }
}

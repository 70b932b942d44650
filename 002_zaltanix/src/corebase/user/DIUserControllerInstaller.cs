using UnityEngine.Scripting;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// User dependency injection installer
    /// </summary>
    public class DIUserControllerInstaller : MonoInstaller<DIUserControllerInstaller>
    {
        /// <summary> Instance of the UserController class. </summary>
        public UserController userController;

        public override void InstallBindings()
        {
            // Binds the scene instance, so every request for UserController or its interfaces gets
            // the same object.
            Container.BindAllInterfacesAndSelf<UserController>().To<UserController>().FromInstance(userController).AsSingle();
            // Needs userController to be set in the inspector before bindings run, or InitialView
            // throws.
            Container.Bind<UserView>().WithId("localUserView").FromInstance(userController.InitialView).AsSingle();
        }
    }
}

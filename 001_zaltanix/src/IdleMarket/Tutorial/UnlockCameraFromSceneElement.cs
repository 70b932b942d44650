/*
 * Calls the tutorial system to unlock the camera from a scene element and finishes immediately.
 */
namespace Zaltanix.IdleMarket.Tutorial
{
    public class UnlockCameraFromSceneElement : TutorialAction
    {
        public override void OnEnter()
        {
            TutorialSystem.UnlockCameraFromSceneElement();
            Finish();
        }
    }
}

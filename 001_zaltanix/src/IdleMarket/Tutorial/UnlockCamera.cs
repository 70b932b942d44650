/*
 * Calls the tutorial system to unlock the camera and finishes immediately.
 */
namespace Zaltanix.IdleMarket.Tutorial
{
    public class UnlockCamera : TutorialAction
    {
        public override void OnEnter()
        {
            TutorialSystem.UnlockCamera();
            Finish();
        }
    }
}

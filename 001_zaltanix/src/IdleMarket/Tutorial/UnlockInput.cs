/*
 * Calls the tutorial system to unlock input and finishes immediately.
 */
namespace Zaltanix.IdleMarket.Tutorial
{
    public class UnlockInput : TutorialAction
    {
        public override void OnEnter()
        {
            TutorialSystem.UnlockInput();
            Finish();
        }
    }
}

/*
 * Locks the camera through the tutorial system and finishes immediately.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class LockCamera : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.LockCamera();
			Finish();
		}
	}
}

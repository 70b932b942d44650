/*
 * Locks input to a fixed element name and finishes at once.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class LockInput : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.LockInput("perrito_bonito_123");
			Finish();
		}
	}
}

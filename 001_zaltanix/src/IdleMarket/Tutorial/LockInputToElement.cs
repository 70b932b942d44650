/*
 * Locks input to the element whose name the FSM string holds on entry, then finishes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class LockInputToElement : TutorialAction
	{
		public FsmString ElementName;

		public override void OnEnter()
		{
			TutorialSystem.LockInput(ElementName.Value);
			Finish();
		}
	}
}

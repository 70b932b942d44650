/*
 * Hides the tutorial dialog; the state finishes once the hide callback fires.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class HideDialog : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.HideDialog(Finish);
		}
	}
}

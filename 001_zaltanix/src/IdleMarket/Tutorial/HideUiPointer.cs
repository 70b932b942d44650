/*
 * Hides the UI pointer and finishes the state at once, without waiting.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class HideUiPointer : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.HideUiPointer();
			Finish();
		}
	}
}

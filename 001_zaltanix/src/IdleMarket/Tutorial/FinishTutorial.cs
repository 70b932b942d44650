/*
 * Unlocks input first, then ends the chosen tutorial through the tutorial system, and finishes
 * immediately.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	[TitleAttribute("Finish Tutorial")]
	public class FinishTutorial : TutorialAction
	{
		public ETutorial Tutorial;

		public override void OnEnter()
		{
			TutorialSystem.UnlockInput();
			TutorialSystem.FinishTutorial(Tutorial);
			Finish();
		}
	}
}

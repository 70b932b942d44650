/*
 * Restricts input to generators of the selected SelectController type through the tutorial system,
 * then finishes immediately.
 */
using HutongGames.PlayMaker;
using Zaltanix.IdleMarket.Selection;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class LockInputToGenerator : TutorialAction
	{
		public SelectController.eType GeneratorType;

		public override void OnEnter()
		{
			TutorialSystem.LockInputToGeneratorType(GeneratorType);
			Finish();
		}
	}
}

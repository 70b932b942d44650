/*
 * Hides the black cover over Duration and finishes only when hiding completes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class HideBlackCover : TutorialAction
	{
		public FsmFloat Duration;

		public override void OnEnter()
		{
			TutorialSystem.HideBlackCover(Duration.Value, Finish);
		}
	}
}

/*
 * Shows the black cover over Duration and finishes only once it is shown.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class ShowBlackCover : TutorialAction
	{
		public FsmFloat Duration;

		public override void OnEnter()
		{
			TutorialSystem.ShowBlackCover(Duration.Value, Finish);
		}
	}
}

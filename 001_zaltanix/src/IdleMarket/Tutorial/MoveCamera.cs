/*
 * Moves the camera to the focus point over Duration; the state finishes when the move completes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class MoveCamera : TutorialAction
	{
		public FsmVector3 FocusPoint;
		public FsmFloat Duration;

		public override void OnEnter()
		{
			TutorialSystem.MoveCamera(FocusPoint.Value, Duration.Value, Finish);
		}
	}
}

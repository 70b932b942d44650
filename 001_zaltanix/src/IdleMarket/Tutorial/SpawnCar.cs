/*
 * Spawns a car through the tutorial system and stores its visual object in the FSM variable so
 * later states can target it, then finishes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class SpawnCar : TutorialAction
	{
		[BehaviorDesigner.Runtime.Tasks.Tooltip("Car spawned in this action. Associate this with a variable in the FSM.")]
		public FsmGameObject SpawnedCar;

		public override void OnEnter()
		{
			var cardController = TutorialSystem.SpawnCar();
			SpawnedCar.Value = cardController.View.VisualObject;
			Finish();
		}
	}
}

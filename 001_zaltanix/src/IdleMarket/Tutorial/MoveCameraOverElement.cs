/*
 * Moves the camera to the scene object's position over Duration, finishing once the move
 * completes; the object must be assigned.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class MoveCameraOverElement : TutorialAction
	{
		public FsmGameObject SceneObject;
		public FsmFloat Duration;

		public override void OnEnter()
		{
			TutorialSystem.MoveCamera(SceneObject.Value.transform.position, Duration.Value, Finish);
		}
	}
}

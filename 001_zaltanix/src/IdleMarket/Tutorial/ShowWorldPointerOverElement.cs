/*
 * Shows the world pointer at the scene object's position plus Offset, finishing once the system
 * calls back.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class ShowWorldPointerOverElement : TutorialAction
	{
		public FsmGameObject SceneElement;
		public FsmVector3 Offset;

		public override void OnEnter()
		{
			// Example: an object at (2,0,5) with Offset (0,1,0) targets (2,1,5).
			Vector3 targetPos = SceneElement.Value.transform.position + Offset.Value;
			TutorialSystem.ShowWorldPointer(targetPos, Finish);
		}
	}
}

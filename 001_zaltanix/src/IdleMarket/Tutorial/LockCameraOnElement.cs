/*
 * Locks the camera on the scene object held in the FSM variable, read on entry, then finishes
 * immediately.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class LockCameraOnElement : TutorialAction
	{
		public FsmGameObject SceneObject;

		public override void OnEnter()
		{
			TutorialSystem.LockCameraOnElement(SceneObject.Value);
			Finish();
		}
	}
}

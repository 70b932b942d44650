/*
 * FSM action that writes a progress level through TutorialController.SetProgress, so lower values
 * and any change after completion are ignored.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.input;
using zaltanix.util;
using Zaltanix.Core.Game.Base.Model.Progress;


namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Sets the tutorial persistente progress level")]
	public class SetTutorialProgress : FsmStateAction
	{
		[Tooltip("New progress level to set")]
		public FsmInt progressLevel;
		
		
		public override void OnEnter()
		{
			Owner.GetComponent<TutorialController>().SetProgress(progressLevel.Value);
			Finish();
		}
	}
}

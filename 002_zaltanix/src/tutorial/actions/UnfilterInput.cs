/*
 * FSM action that clears the tutorial input filter; the static Unfilter resets every field
 * FilterInput sets and is also called by FinishTutorialOLD.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.input;
using zaltanix.util;

namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Removes the input module filters")]
	public class UnfilterInput : FsmStateAction
	{
		public override void Reset()
		{
		}

		public override void OnEnter()
		{
			Unfilter(Owner.GetComponent<TutorialController>().inputModule);
			Finish();
		}

		public static void Unfilter(FilteredInputModule inputModule)
		{
			inputModule.clickableObject = null;
			inputModule.clickableWithoutCallbackObjects = null;
			inputModule.onTouchUnhandled = null;
			inputModule.onTouchHandled = null;
		}
	}
}

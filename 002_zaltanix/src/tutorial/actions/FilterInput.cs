/*
 * FSM action that narrows input while a tutorial step runs. On enter it copies the allowed object
 * names into the owning TutorialController's FilteredInputModule and routes the module's handled
 * and unhandled touch callbacks into FSM events. It then finishes at once, so the filter stays in
 * place until UnfilterInput or FinishTutorialOLD clears it.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.input;
using zaltanix.util;

namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Filters the input module events")]
	public class FilterInput : FsmStateAction
	{
		[Tooltip("GameObject name that can receive input and triggers the OnTouchHandled event (if \"\" all GameObjects can receive input)")]
		public FsmString clickableObject;

		[Tooltip("GameObject names  that can receive input but don't trigger events")]
		public FsmString[] clickableWithoutCallbackObjects;
		
		
		public override void Reset()
		{
			clickableObject = "fdsagdfhgfdhdgasd";
			clickableWithoutCallbackObjects = null;
		}


		public override void OnEnter()
		{
			FilteredInputModule inputModule = Owner.GetComponent<TutorialController>().inputModule;
			inputModule.clickableObject = clickableObject.Value;
			string[] clickableWithoutCallbacksString = new string[clickableWithoutCallbackObjects.Length];
			for (int i = 0; i < clickableWithoutCallbackObjects.Length; ++i) {
				clickableWithoutCallbacksString[i] = clickableWithoutCallbackObjects[i].Value;
			}
			inputModule.clickableWithoutCallbackObjects = clickableWithoutCallbacksString;
			inputModule.onTouchUnhandled = delegate () {
				Fsm.Event("OnTouchUnhandled");
			};
			inputModule.onTouchHandled = delegate () {
				Fsm.Event("OnTouchHandled");
			};
			Finish();
		}
	}
}

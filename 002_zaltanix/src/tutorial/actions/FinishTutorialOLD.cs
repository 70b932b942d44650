/*
 * FSM action that ends a tutorial: it removes the input filter, clears the user model's running
 * flag and current tutorial id, and sends the completion analytics event. It then invokes the
 * callback attached by TutorialController.Enable, which stops the FSM. It does not write the
 * completed progress level.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.input;
using zaltanix.util;


namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Finishes the tutorial execution")]
	public class FinishTutorialOLD : FsmStateAction
	{
		public delegate void OnTutorialFinished();

		private TutorialController _tutorialController;
		private OnTutorialFinished _finishCallback;


		public void SetFinishCallback(OnTutorialFinished finishCallback)
		{
			_finishCallback = finishCallback;
		}

		public override void OnEnter()
		{
			_tutorialController = Owner.GetComponent<TutorialController>();
			Finish();
			DoFinishTutorial();
		}

		public override void OnExit()
		{
			_tutorialController = null;
		}

		/// <summary>
		/// Also called directly (TutorialController.SkipTutorial), before any OnEnter.
		/// </summary>
		public virtual void DoFinishTutorial()
		{
			// Looked up again here because SkipTutorial calls this method without OnEnter having
			// set the field.
			_tutorialController = Owner.GetComponent<TutorialController>();
			UnfilterInput.Unfilter(Owner.GetComponent<TutorialController>().inputModule);
			var userModel = _tutorialController.userModel;
			userModel.isTutorialRunning = false;
			userModel.currentTutorialId = null;
			_tutorialController.TrackTutorialCompletion();
			if (_finishCallback != null) {
				_finishCallback.Invoke();
			}
		}
	}
}

/*
 * FSM marker action carrying a tutorial step index; TutorialController uses it to choose where to
 * resume and which steps to skip.
 */
using HutongGames.PlayMaker;
using Zaltanix.Core.Game.Base.Model.Progress;


namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Allows the tutorial to resume from this step")]
	public class ResumableTutorialStep : FsmStateAction
	{
		[Tooltip("Tutorial step index (the lowest valid index will be chosen to resume the tutorial")]
		public FsmInt tutorialStep;

		
		public override void Reset()
		{
			tutorialStep = -1;
		}

		public override void OnEnter()
		{
			Finish();
		}

		/// <summary>
		/// The base never resumes, so only subclasses that override this make a state eligible.
		/// </summary>
		public virtual bool ShouldResume() {
			return false;
		}

		public virtual void SkipTutorialStep() {
		}
	}
}

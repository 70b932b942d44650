/*
 * Task that starts a tutorial and completes when the tutorial reports finishing, or at once when
 * the tutorial cannot be enabled; StopTutorial resets and disables the tutorial without completing
 * the task.
 */
using UnityEngine;
using UnityEngine.UI;
using zaltanix.audio;
using zaltanix.taskmanager;
using Zenject;


using zaltanix.tutorial.actions;


namespace zaltanix.tutorial
{
	public class TaskInitTutorial : Task
	{
		public TutorialController tutorial;

		protected override void DoStart()
		{
			if (!tutorial.CanBeEnabled()) {
				Complete();
			} else {
				tutorial.finishCallback = delegate() { Complete(); };
				if (!tutorial.isRunning) {
					tutorial.Enable();
				}
			}
		}

		public void StopTutorial() {
			tutorial.ResetTutorial();
			tutorial.Disable();
		}
	}
}

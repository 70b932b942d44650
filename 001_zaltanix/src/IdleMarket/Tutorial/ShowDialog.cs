/*
 * Shows a tutorial dialog with input and camera locked, and keeps the state active through a
 * callback chain: the line completes, then the optional hide, then the optional unlocks, then
 * Finish.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class ShowDialog : TutorialAction
	{
		public FsmString MessageKey;
		public FsmString MessageSheet;
		public FsmBool HideOnExit;
		public FsmBool UnlockInputOnExit;
		public FsmBool UnlockCameraOnExit;
		public TutorialDialog.Face Face;

		public override void OnEnter()
		{
			// Input is limited to the background button so a tap can advance the dialog while
			// everything else is blocked.
			TutorialSystem.LockInput("TutorialBackgroundButton");
			TutorialSystem.LockCamera();
			TutorialSystem.ShowDialog(MessageKey.Value, MessageSheet.Value, Face, OnLineDispached);
		}

		private void OnLineDispached()
		{
			// With HideOnExit false the dialog stays visible and the unlock step runs at once.
			if (HideOnExit.Value)
			{
				TutorialSystem.HideDialog(OnDialogDispatched);
			}
			else
			{
				OnDialogDispatched();
			}
		}

		private void OnDialogDispatched()
		{
			if (UnlockInputOnExit.Value)
			{
				TutorialSystem.UnlockInput();
			}

			if (UnlockCameraOnExit.Value)
			{
				TutorialSystem.UnlockCamera();
			}

			Finish();
		}
	}
}

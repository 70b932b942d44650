/*
 * Runs one tutorial stored in a PlayMaker FSM and keeps its persistent progress. CanBeEnabled
 * gates it. Enable picks the resume state from ResumableTutorialStep actions, hooks
 * FinishTutorialOLD actions to stop the FSM and call finishCallback, and starts the FSM in that
 * state, or records completion when no state qualifies. Progress and analytics tracking levels are
 * read from the dynamic model and written through server calls. The user model's running flag and
 * current id are shared with FinishTutorialOLD.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using Zenject;

using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Base.Model.Progress;

using zaltanix.corebase.user;
using zaltanix.input;

using zaltanix.tutorial.actions;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.progress;
using zaltanix.corebase;


namespace zaltanix.tutorial
{
	public class TutorialController : MonoBehaviour
	{
		/// <summary>
		/// IsTutorialCompleted compares with this value, and once it is stored SetProgress refuses
		/// further changes.
		/// </summary>
		public const int COMPLETED_PROGRESS_LEVEL = 100000;

		public PlayMakerFSM fsm;
		public string tutorialId;

		[Inject(Id = "localplayer"), HideInInspector] public UserModel userModel;
		[Inject, HideInInspector] public FilteredInputModule inputModule;
		[Inject, HideInInspector] public IAnalyticsProvider analyticsProvider;
		[Inject(Id = "localplayer"), HideInInspector] public IGameDynamicModel gameDynamicModel;
		[Inject, HideInInspector] public CallFactory callFactory;
		[HideInInspector] public AudioSystem audioSystem;

		[Inject] private GameSettings _gameSettings;
		
		public OnTutorialFinished finishCallback;

		/// <summary>
		/// A tutorialId of "intro" gives "tutorial_intro" here and "tutorial_track_intro" below,
		/// two separate progress chapters.
		/// </summary>
		public string progressId { get { return "tutorial_" + tutorialId; } }
		public string trackingProgressId { get { return "tutorial_track_" + tutorialId; } }
		public bool isRunning { get; private set; }

		public bool CanBeEnabled()
		{
			if (fsm == null) return false;

			if (Debug.isDebugBuild && _gameSettings.TUTORIAL_DISABLED) return false;

			var tutorialCondition = gameObject.GetComponent<ITutorialCondition>();
			// && binds before ||, so this refuses when a condition component declines, and also
			// whenever progress is already complete.
			if (tutorialCondition != null && !tutorialCondition.CanEnableTutorial() || IsTutorialCompleted()) {
				return false;
			}
			
			return true;
		}

		public void Enable()
		{
			if (isRunning) return;
			
			FsmState state = null;
			ResumableTutorialStep earliestStep = null;

			// A state qualifies only if each of its actions is a resumable step that should resume
			// with an index below the best so far; qualifying steps 3, 1, 2 in that order resume
			// at 1.
			FsmState[] states = fsm.Fsm.States;
			foreach (FsmState s in states) {
				bool validResumableStep = true;
				ResumableTutorialStep resumableStep = null;

				FsmStateAction[] actions = s.Actions;
				foreach (FsmStateAction action in actions) {
					// FinishTutorialOLD action rules      
					FinishTutorialOLD finishAction = action as FinishTutorialOLD;
					// Reached only if no earlier action in this state broke the loop; the state
					// itself is never a resume point.
					if (finishAction != null) {
						validResumableStep = false;
						finishAction.SetFinishCallback(delegate() {
							fsm.Fsm.Stop();
							fsm.enabled = false;
							isRunning = false;
							if (finishCallback != null) {
								finishCallback.Invoke();
							}
						});
						break;
					}

					// ResumableTutorialStep action rules
					ResumableTutorialStep actionResumableStep = action as ResumableTutorialStep;
					if (!IsEarlierValidResumableStep(actionResumableStep, earliestStep)) {
						validResumableStep = false;
						break;
					}

					resumableStep = actionResumableStep;
				}
				
				// A state with no actions keeps the flag true but has no resumable step, so it is
				// not chosen.
				if (validResumableStep && resumableStep != null) {
					earliestStep = resumableStep;
					state = s;
				}
			}

			// Only finish the FinishTutorialOLD section if there are no resumable steps (transition from 
			// FSMs w/ and w/o resumable steps)
			if (state != null) {
				isRunning = true;
				userModel.isTutorialRunning = true;
				userModel.currentTutorialId = tutorialId;

				fsm.enabled = true;
				fsm.Fsm.Start();
				fsm.Fsm.SwitchState(state);
			} else {
				// The completion event is sent only when SetProgress actually issued the update;
				// finishCallback runs either way, so a waiting task still completes.
				if (SetProgress(COMPLETED_PROGRESS_LEVEL)) {
					TrackTutorialCompletion();
				}

				if (finishCallback != null) {
					finishCallback.Invoke();
				}
			}
		}

		public void TrackTutorialCompletion()
		{
			var ev = new TutorialCompletionEvent(tutorialId.ToString());
			analyticsProvider.SendEvent(ev);
		}

		public bool IsTutorialCompleted()
		{
			return GetProgress() == COMPLETED_PROGRESS_LEVEL;
		}

		public int GetProgress()
		{
			return gameDynamicModel.GetProgressLevel(progressId);
		}

		/// <summary>
		/// Returns whether an update was sent. At level 3, a request for 2 is refused and 5 or
		/// 100000 is sent; at 100000 everything is refused; with no record any level is sent.
		/// </summary>
		public bool SetProgress(int progressLevel)
		{
			ProgressDynamicModel progressDynamicModel = gameDynamicModel.GetProgressByTemplateId(progressId);
			if (progressDynamicModel != null) {
				if (progressDynamicModel.currentLevel != COMPLETED_PROGRESS_LEVEL &&
					(progressDynamicModel.currentLevel < progressLevel || progressLevel == COMPLETED_PROGRESS_LEVEL)) 
				{
					DoSetProgress(progressLevel, progressId);
					return true;
				} else {
					return false;
				}
			} else {
				DoSetProgress(progressLevel, progressId);
				return true;
			}
		}

		/// <summary>
		/// Passes null for both Call arguments, so no result is handled here.
		/// </summary>
		private void DoSetProgress(int progressLevelToSend, string progressIdToSend) {
			CallProgressSet callSetProgress = callFactory.Create<CallProgressSet>();
			callSetProgress.chapter = progressIdToSend;
			callSetProgress.currentLevel = progressLevelToSend;
			callSetProgress.Call(null, null);
		}


		public int GetTrackingProgress()
		{
			return gameDynamicModel.GetProgressLevel(trackingProgressId);
		}
		
		/// <summary>
		/// Unlike SetProgress, there is no completed-level rule: only a strictly higher level is
		/// sent when a record exists.
		/// </summary>
		public bool SetTrackingProgress(int progressLevel)
		{
			ProgressDynamicModel progressDynamicModel = gameDynamicModel.GetProgressByTemplateId(trackingProgressId);
			if (progressDynamicModel != null) {
				if (progressDynamicModel.currentLevel < progressLevel) {
					DoSetProgress(progressLevel, trackingProgressId);
					return true;
				} else {
					return false;
				}
			} else {
				DoSetProgress(progressLevel, trackingProgressId);
				return true;
			}
		}


		/// <summary>
		/// Shared flags are cleared only if this tutorial is the current one, leaving another
		/// running tutorial's state intact.
		/// </summary>
		public void Disable()
		{
			isRunning = false;
			if (userModel.currentTutorialId == tutorialId) {
				userModel.isTutorialRunning = false;
				userModel.currentTutorialId = null;
			}
			if (fsm != null) {
				fsm.Fsm.Stop();
				fsm.enabled = false;
			}
		}

		/// <summary>
		/// Empty hook for subclasses; TaskInitTutorial.StopTutorial calls it before Disable.
		/// </summary>
		public virtual void ResetTutorial() {
		}

		/// <summary>
		/// Calls SkipTutorialStep on every resumable step at or above the earliest step found by
		/// the first scan, then runs the first FinishTutorialOLD found directly, outside the FSM.
		/// </summary>
		public virtual void SkipTutorial() {
			// FIND EARLIEST SKIPPABLE STEP
			ResumableTutorialStep earliestStep = null;
			FinishTutorialOLD finishTutorial = null;
			FsmState[] states = fsm.Fsm.States;
			foreach (FsmState s in states) {
				FsmStateAction[] actions = s.Actions;
				foreach (FsmStateAction action in actions) {
					// ResumableTutorialStep action rules
					ResumableTutorialStep actionResumableStep = action as ResumableTutorialStep;
					// One qualifying action ends the scan of a state, so a FinishTutorialOLD after
					// it in that state is not recorded.
					if (IsEarlierValidResumableStep(actionResumableStep, earliestStep)) {
						earliestStep = actionResumableStep;
						break;
					} else if (finishTutorial == null) {
						finishTutorial = action as FinishTutorialOLD;
					}
				}
			}

			// SET PROGRESS TO ZERO FOR ACTIONS THAT OCCUR BEFORE THE EARLIEST STEP (SO THEY ARE NOT SKIPPED)
			states = fsm.Fsm.States;
			foreach (FsmState s in states) {
				FsmStateAction[] actions = s.Actions;
				foreach (FsmStateAction action in actions) {
					// ResumableTutorialStep action rules
					ResumableTutorialStep actionResumableStep = action as ResumableTutorialStep;
					// With no ready resumable step there is nothing to skip.
					if (actionResumableStep != null && earliestStep != null && actionResumableStep.tutorialStep.Value >= earliestStep.tutorialStep.Value) {
						actionResumableStep.SkipTutorialStep();
					}
				}
			}
			
			// TERMINATE TUTORIAL
			if (finishTutorial != null) finishTutorial.DoFinishTutorial();
		}

		/// <summary>
		/// Equal indexes do not count as earlier, so the step found first wins ties.
		/// </summary>
		private bool IsEarlierValidResumableStep(ResumableTutorialStep newStep, ResumableTutorialStep previousEarliestStep)
		{
			if (newStep == null || !newStep.ShouldResume()) {
				return false;
			} else if (previousEarliestStep != null) {
				return newStep.tutorialStep.Value < previousEarliestStep.tutorialStep.Value;
			} else {
				return true;
			}
		}



		public delegate void OnTutorialFinished();

	}
}

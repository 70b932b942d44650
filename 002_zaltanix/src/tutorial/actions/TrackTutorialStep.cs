/*
 * FSM action that reports tutorial steps to analytics once each, using the controller's tracking
 * progress to remember the highest step already sent.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.input;
using zaltanix.util;
using Zaltanix.Core.Analytics;


namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Sends the tutorial step analytics event")]
	public class TrackTutorialStep : FsmStateAction
	{
		[Tooltip("Current tutorial step")]
		public FsmInt tutorialStep;
		
		
		public override void OnEnter()
		{
			TutorialController tutorialController = Owner.GetComponent<TutorialController>();
			int currentProgress = tutorialController.GetTrackingProgress();
			
			if (currentProgress >= tutorialStep.Value) {
				Finish();
			} else {
				IAnalyticsProvider analiticsProvider = tutorialController.analyticsProvider;
				List<string> path = new List<string>() { "Tutorial", tutorialController.tutorialId.ToString() };
				// Sends one event per step not yet reported, so steps that were jumped over are
				// still logged: with 2 stored and a target of 5 it sends 3, 4 and 5, then stores
				// 5.
				for (int i = currentProgress + 1; i <= tutorialStep.Value; ++i) {
					analiticsProvider.SendEvent(new DesignEvent(i.ToString(), null, path, 0f));
				}
				tutorialController.SetTrackingProgress(tutorialStep.Value);
				
				Finish();
			}
		}
	}
}

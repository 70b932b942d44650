/*
 * FSM action that plays a named sound through the owning TutorialController's AudioSystem with the
 * configured category, pitch, mode and priority, finishing in the same frame.
 */
using UnityEngine.UI;
using HutongGames.PlayMaker;
using zaltanix.audio;
using Zaltanix.Core.Game.Audio;


namespace zaltanix.tutorial.actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Plays the given sound")]
	public class PlaySound : FsmStateAction
	{
		[Tooltip("Name of the sound to play")]
		public FsmString soundName;

		[Tooltip("Sound category")]
		public AudioSystem.ECategory category;

		[Tooltip("Sound pitch")]
		public FsmFloat pitch;

		[Tooltip("Sound play mode")]
		public AudioSystem.EPlayMode playMode;

		[Tooltip("Sound priority")]
		public AudioSystem.EPriority priority;
		
		
		public override void Reset()
		{
			// Reset sets only the enum defaults; soundName and pitch are left untouched.
			category = AudioSystem.ECategory.None;
			playMode = AudioSystem.EPlayMode.OneShot;
			priority = AudioSystem.EPriority.Low;
		}

		public override void OnEnter()
		{
			Owner.GetComponent<TutorialController>().audioSystem.Play(soundName.Value, category, pitch.Value, playMode, priority);
			Finish();
		}
	}
}

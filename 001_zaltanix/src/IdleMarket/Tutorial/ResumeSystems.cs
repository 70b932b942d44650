/*
 * Resumes game systems through the tutorial system and finishes immediately.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class ResumeSystems : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.ResumeSystems();
			Finish();
		}
	}
}

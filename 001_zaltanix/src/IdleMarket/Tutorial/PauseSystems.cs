/*
 * Pauses game systems through the tutorial system and finishes immediately.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class PauseSystems : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.PauseSystems();
			Finish();
		}
	}
}

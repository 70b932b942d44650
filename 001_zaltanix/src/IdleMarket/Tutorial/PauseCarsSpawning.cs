/*
 * Finishes as soon as it is entered, with no other effect.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class PauseCarsSpawning : TutorialAction
	{
		public override void OnEnter()
		{
			Finish();
		}
	}
}

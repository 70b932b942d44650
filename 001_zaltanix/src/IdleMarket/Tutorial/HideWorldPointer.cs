/*
 * Hides the world pointer; the state finishes when the system calls back.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial
{
	public class HideWorldPointer : TutorialAction
	{
		public override void OnEnter()
		{
			TutorialSystem.HideWorldPointer(Finish);
		}
	}
}

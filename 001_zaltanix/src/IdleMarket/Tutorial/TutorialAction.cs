/*
 * Base for tutorial FSM actions; Zenject fills TutorialSystem through the inject method, which
 * must run before any derived OnEnter uses it.
 */
using HutongGames.PlayMaker;
using Zenject;
namespace Zaltanix.IdleMarket.Tutorial
{
	[ActionCategory("Zaltanix/Tutorial")]
	public abstract class TutorialAction : FsmStateAction
	{
		protected TutorialSystem TutorialSystem { get; private set; }

		[Inject]
		public void InjectDependencies(TutorialSystem tutorialSystem)
		{
			TutorialSystem = tutorialSystem;
		}
	}
}

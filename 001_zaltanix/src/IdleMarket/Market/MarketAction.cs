/*
 * Base for market state actions, giving each one the gameplay system through Zenject injection.
 */
using HutongGames.PlayMaker;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
	[ActionCategory("Zaltanix/Market")]
	public abstract class MarketAction : FsmStateAction
	{
		[Inject]
		protected GameplaySystem GameplaySystem { get; private set; }
	}
}

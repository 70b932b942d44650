/*
 * Base for PlayMaker UI actions, receiving UISystem by injection.
 */
using HutongGames.PlayMaker;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{

	[ActionCategory("Zaltanix/UI")]
	public abstract class UIAction : FsmStateAction
	{
		[Inject] protected UISystem UISystem { get; private set; }
	}
}

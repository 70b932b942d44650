/*
 * PlayMaker action that asks the UI system to hide the main menu, then finishes at once.
 */
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.UI;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI
{
	public class HideMainMenu : UIAction
	{
		#region FsmStateAction

		public override void OnEnter()
		{
			UISystem.HideMainMenu(0.2f);
			Finish();
		}

		#endregion
	}
}

/*
 * PlayMaker action that shows the main menu, then finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI
{
    public class ShowMainMenu : UIAction
    {
        public override void OnEnter()
        {
            UISystem.ShowMainMenu();
            Finish();
        }
    }
}

/*
 * PlayMaker state action that, on entering its state, tells the UI system to disable the main menu
 * and then finishes at once so the state can move on.
 */
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.SceneManagement;
using Zaltanix.IdleMarket.UI;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class DisableMainMenu : UIAction
    {
        #region FsmStateAction
		
        public override void OnEnter()
        {
            UISystem.DisableMainMenu();
            Finish();
        }
		
        #endregion
    }
}

/*
 * PlayMaker state action that asks the UI system to enable the main menu when its state is
 * entered, then finishes immediately without waiting for anything further.
 */
using Zaltanix.Core.Game.Systems.SceneObjects;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.SceneManagement;
using Zaltanix.IdleMarket.UI;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class EnableMainMenu : UIAction
    {
        #region FsmStateAction
		
        public override void OnEnter()
        {
            UISystem.EnableMainMenu();
            Finish();
        }
		
        #endregion
    }
}

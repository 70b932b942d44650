/*
 * Refreshes the user info on a splash screen assigned in the inspector rather than injected, then
 * completes.
 */
using zaltanix.game.ui;
using zaltanix.taskmanager;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskInitUserInfo : Task
    {
        [SerializeField] private SplashScreen _splashScreen;
        
        protected override void DoStart()
        {
            _splashScreen.RefreshUserInfo();
            
            Complete();
        } 
    }
}

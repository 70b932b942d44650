/*
 * Task that initializes the native store, in-app, sales and in-game systems in that order, then
 * completes within the same call.
 */
using zaltanix.taskmanager;
using Zenject;
using UnityEngine;

namespace zaltanix.inapp
{
    public class TaskInitNativeInApps : Task
    {
        [Inject]
        private INativeInAppSystem _nativeInAppSystem;

        [Inject]
        private IInAppSystem _inAppSystem;

        [Inject]
        private ISalesSystem _salesSystem;

        [Inject]
        private IInGameSystem _inGameSystem;

        protected override void DoStart()
        {
            Debug.Log("TaskInitNativeInApps!");
            dontRunAgain = false;
            _nativeInAppSystem.Initialize();
            _inAppSystem.Initialize();
            _salesSystem.Initialize();
            _inGameSystem.Initialize();
            Complete();
        }        
    } 
}

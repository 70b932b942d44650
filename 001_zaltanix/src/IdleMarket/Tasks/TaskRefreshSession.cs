/*
 * Shows a waiting popup, sends a refresh-session call to the server, and hides the popup when the
 * server answers. Success and failure both hide the popup and complete the task. A failed refresh
 * is only logged as an error.
 */
using zaltanix.coreserver.calls;
using zaltanix.taskmanager;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.UI;
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskRefreshSession : Task
    {
        [Inject] private CallFactory _callFactory;

        protected override void DoStart()
        {
            UISystem uiSystem = FindObjectOfType<UISystem>();
            
            uiSystem.Popups.ShowWaitingServerResponsePopup();
            
            _callFactory.Create<CallRefreshSession>().Call(response =>
            {
                uiSystem.Popups.HideCurrentPopup();

                Debug.Log("Sessions refreshed correctly.");
                Complete();
            }, response =>
            {
                uiSystem.Popups.HideCurrentPopup();
                Debug.LogError("Failed to refresh session.");
                Complete();
            });
        }
    }
}

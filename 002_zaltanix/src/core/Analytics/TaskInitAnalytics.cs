/*
 * Task-manager step that logs a message, sets dontRunAgain and completes at once inside DoStart,
 * doing no other work.
 */
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.Core.Analytics
{
    public class TaskInitAnalytics : Task
    {
        [Inject] private IAnalyticsProvider _analyticsController;
        
        protected override void DoStart()
        {
            UnityEngine.Debug.Log("TaskInitAnalytics!");
 
            dontRunAgain = true;
            Complete(); 
        }
    }
}

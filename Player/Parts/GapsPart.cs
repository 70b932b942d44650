using System.Collections.Generic;
using zaltanix.kernel;

namespace Player
{
    /// <summary>
    /// What the scenes hold beside the other parts: the boot's TaskLoadBundles (the static data's
    /// bundles for this platform, a "local" one read from the app's files) and the market's
    /// TaskEnableInactivityCheck (the RestartManager's inactivity check is on in the market).
    /// </summary>
    public class GapsPart : HostPart
    {
        public override int Order { get { return 400; } }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            // The static model is filled from the login reply's data bundle.
            tasks.Add(new TaskSpec("TaskLoadBundles", typeof(TaskLoadBundles), "TaskLoginOrRegister"));
        }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskEnableInactivityCheck", typeof(TaskEnableInactivityCheck)));
        }
    }
}

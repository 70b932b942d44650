/*
 * Task that runs VideoAdSystem.Initialize and completes at once, in the same call.
 */
using UnityEngine;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.video
{
    public class TaskInitVideoAds : Task
    {
        [Inject] VideoAdSystem _videoAdSystem;

        protected override void DoStart()
        {
            _videoAdSystem.Initialize();
            Complete();
        }
    }
}

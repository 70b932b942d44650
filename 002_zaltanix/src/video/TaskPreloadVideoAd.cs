/*
 * Task that starts a VideoAdSystem preload and completes when its callback fires, whether the
 * preload succeeded or failed.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.video
{
    public class TaskPreloadVideoAd : Task
    {
        [Inject] private VideoAdSystem _videoAdSystem;

        protected override void DoStart()
        {
            _videoAdSystem.PreloadVideo(OnAdReceived);
        }

        private void OnAdReceived(bool success)
        {
            Complete();
        }
    }
}

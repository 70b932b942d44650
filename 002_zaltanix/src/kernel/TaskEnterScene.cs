/*
 * Task that asks the Kernel to switch to a scene chosen by name when sceneName is set, and by
 * sceneId otherwise. It completes right away, without waiting for the switch.
 */
using zaltanix.corebase;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnterScene : Task
    {
        public int sceneId;
        public string sceneName;

        [Inject] protected Kernel _kernel;

        protected override void DoStart()
        {
            SceneModel sceneModel = null;
            if (string.IsNullOrEmpty(sceneName))
            {
                sceneModel = _kernel.settings.GetSceneById(sceneId);
            }
            else
            {
                sceneModel = _kernel.settings.GetSceneByName(sceneName);
            }

            _kernel.EnterScene(sceneModel);

            Complete();
        }
    }
}

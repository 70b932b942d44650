using System.Collections;
using UnityEngine;
using zaltanix.taskmanager;

namespace zaltanix.kernel
{
    /// <summary>
    /// Scene controller, mount it in your main scene unity component to allow the kernel to 
    /// configure the scene.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        public TaskManager enterTasks;
        public TaskManager exitTasks;

        /// <summary>
        /// Enters the scene
        /// </summary>
        public void Enter()
        {
            // Running enter or exit tasks are stopped first so the two sets never overlap.
            StopTasks();

            if (enterTasks != null)
            {
                enterTasks.StartTasks();
            }
        }

        /// <summary>
        /// Enters the scene and waits for the enter tasks to complete
        /// </summary>
        /// <returns></returns>
        public IEnumerator EnterAndWait()
        {
            StopTasks();

            if (enterTasks != null)
            {
                enterTasks.StartTasks();
                // bootCompleted is the only completion signal; a task that never completes blocks
                // the scene change.
                while (!enterTasks.bootCompleted)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Starts the exit tasks
        /// </summary>
        public void Exit()
        {
            StopTasks();

            if (exitTasks != null)
            {
                exitTasks.StartTasks();
            }
        }

        /// <summary>
        /// Starts the exit tasks and waits until complete
        /// </summary>
        /// <returns></returns>
        public IEnumerator ExitAndWait()
        {
            // Stops enter tasks still running before the exit tasks begin.
            StopTasks();
            if (exitTasks != null)
            {
                exitTasks.StartTasks();
                while (!exitTasks.bootCompleted)
                {
                    yield return null;
                }
            }
        }

        public void StopTasks()
        {
            if (enterTasks != null)
            {
                enterTasks.StopTasks();
            }

            if (exitTasks != null)
            {
                exitTasks.StopTasks();
            }
        }
    }
}

/*
 * Starts and stops a set of tasks and reports its boot progress.
 */
namespace zaltanix.taskmanager
{
    public interface ITaskManager
    {
        bool bootCompleted { get; set; }

        void StartTasks();

        void StopTasks();

        float GetBootProgress();
    }
}

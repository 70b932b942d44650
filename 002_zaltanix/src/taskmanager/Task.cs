/*
 * A MonoBehaviour step in a dependency graph run by TaskManager. WaitDependencies polls until
 * every task in dependencies reports completed, then starts this task. Subclasses do their work in
 * DoStart and must call Complete, which sets progress to 1 and marks the task done so dependent
 * tasks can go on. StopTask resets progress and completion and cancels any wait in progress.
 * AddDependency and RemoveDependency replace the dependency array with an edited copy.
 */
using System.Collections;
using System.Text;
using UnityEngine;

namespace zaltanix.taskmanager
{
    public class Task : MonoBehaviour
    {
        /// <summary>
        /// Tasks that must complete before this one starts. With an empty array the task still
        /// starts only after one poll interval.
        /// </summary>
        public Task[] dependencies;

        /// <summary>
        /// Must be injected before WaitDependencies or Complete run, because both read it.
        /// </summary>
        [HideInInspector]
        [Zenject.Inject]
        public TaskManagerSettings settings;

        /// <summary>
        /// Set by TaskManager.StartTasks. Complete reads its startTime when logging is on.
        /// </summary>
        public TaskManager taskManager
        {
            get;
            set;
        }

        private float startTime;

        /// <summary>
        /// SerializeField makes the flag serialized and visible in the Inspector. Only StopTask and
        /// Complete change it.
        /// </summary>
        [SerializeField]
        private bool _completed;
        public bool completed
        {
            get { return _completed; }
            private set { _completed = value; }
        }

        /// <summary>
        /// When a subclass sets this, the next start skips DoStart and calls Complete directly.
        /// </summary>
        protected bool dontRunAgain;

        protected float _valueProgress;
        public float valueProgress
        {
            get { return _valueProgress; }
            set { _valueProgress = value; }
        }

        /// <summary>
        /// Weight of this task in TaskManager.GetBootProgress, which sums it over all boot tasks.
        /// </summary>
        protected float _valueMaxProgress = 1f;
        public float valueMaxProgress
        {
            get { return _valueMaxProgress; }
            set { _valueMaxProgress = value; }
        }

        /// <summary>
        /// Boot tasks hold back TaskManager's boot completion and count toward its progress.
        /// </summary>
        public bool isBoot = false;

        [HideInInspector]
        public Vector2 NodePosition = Vector2.zero;

        [Space]
        [Header("Editor")]
        public int Depth = 0;

        /// <summary>
        /// Resets first, so calling it again restarts the wait instead of running two waits side by
        /// side.
        /// </summary>
        public void WaitDependencies()
        {
            StopTask();
            StartCoroutine(DoWaitDependencies());
        }

        public void StopTask()
        {
            _valueProgress = 0f;
            completed = false;
            // Cancels a dependency wait in progress, so a stopped task does not start on its own.
            StopAllCoroutines();
            DoStop();
        }

        /// <summary>
        /// Each check comes only after waiting settings.checkCompletedTaskInterval. A dependency
        /// that never completes keeps this loop running until StopTask.
        /// </summary>
        private IEnumerator DoWaitDependencies()
        {
            bool waiting;
            do
            {
                yield return new WaitForSeconds(settings.checkCompletedTaskInterval);

                waiting = false;

                foreach (Task task in dependencies)
                {
                    if (!task.completed)
                    {
                        waiting = true;
                        break;
                    }
                }

            } while (waiting);

            // The start time is taken after the dependencies finish, so logged durations leave out
            // the waiting.
            startTime = Time.realtimeSinceStartup;

            TryStart();
        }

        private void TryStart()
        {
            if (settings.enableTaskLogs)
            {
                Debug.Log("#Task# " + name + " started at " + startTime);
            }

            if (!dontRunAgain)
            {
                DoStart();
            }
            else
            {
                Complete();
            }

        }

        /// <summary>
        /// By default there is no work and the task completes at once. An override that never calls
        /// Complete leaves its dependents waiting.
        /// </summary>
        protected virtual void DoStart()
        {
            Complete();
        }
        protected virtual void DoStop() { }

        public virtual void Complete()
        {
            _valueProgress = 1f;
            completed = true;
            if (settings.enableTaskLogs)
            {
                // Semicolon-separated log line: name, start time, own duration, boot flag, and
                // seconds since the manager started.
                Debug.Log("#Task# " + name + ";" + startTime + ";" + (Time.realtimeSinceStartup - startTime) + ";" + isBoot + ";" + (Time.realtimeSinceStartup - taskManager.startTime));
            }
        }

        public string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(name);
            return sb.ToString();
        }

        /// <summary>
        /// Linear scan of dependencies, comparing by reference.
        /// </summary>
        public bool HasDependency(Task task)
        {
            foreach (var item in dependencies)
            {
                if (item == task)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a copy one element longer instead of resizing in place. A repeated dependency is
        /// refused with a warning and false.
        /// </summary>
        public bool AddDependency(Task task)
        {
            if (HasDependency(task))
            {
                Debug.LogWarning("#Tasks Editor# Task " + this + " already depends on " + task + ". Ignoring dependency addition");
                return false;
            }

            Task[] newDependencies = new Task[dependencies.Length + 1];

            for (int i = 0; i < dependencies.Length; ++i)
            {
                newDependencies[i] = dependencies[i];
            }

            newDependencies[newDependencies.Length - 1] = task;

            dependencies = newDependencies;

            Debug.Log("#Task# Task " + this + " now depends on " + task);

            return true;
        }

        public bool RemoveDependency(Task task)
        {
            if (!HasDependency(task))
            {
                Debug.LogWarning("#Tasks Editor# Task " + this + " does not depend on " + task + ". Ignoring remove.");
                return false;
            }

            // HasDependency guarantees a match, so the copy without that task fits an array one
            // shorter.
            Task[] newDependencies = new Task[dependencies.Length - 1];
            int cont = 0;

            for (int i = 0; i < dependencies.Length; ++i)
            {
                if (dependencies[i] != task)
                {
                    newDependencies[cont] = dependencies[i];
                    cont++;
                }
            }

            dependencies = newDependencies;

            Debug.Log("#Task# Task " + this + " no longer depends on " + task);

            return true;
        }
    }
}

/*
 * Runs the Task components under taskContainer and reports when the boot tasks finish. StartTasks
 * publishes LoadingStartEvent, collects each child's Task, and starts each task's dependency wait.
 * It then polls until every task flagged isBoot is completed. At that point it sets bootCompleted,
 * publishes LoadingEndEvent with the end time and total time, and calls OnBootTasksCompleted.
 * GetBootProgress reports boot progress as a fraction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.Messaging;

namespace zaltanix.taskmanager
{
    public class LoadingStartEvent : IMessageBusEvent
    {
        public float _startTime;
        public LoadingStartEvent(float startTime)
        {
            _startTime = startTime;
        }
    }

    public class LoadingEndEvent : IMessageBusEvent
    {
        public readonly float _endTime;
        public readonly float _totalTime;

        public LoadingEndEvent(float endTime, float totalTime)
        {
            _endTime = endTime;
            _totalTime = totalTime;
        }
    }

    public class TaskManager : MonoBehaviour, ITaskManager
    {
        [Inject]
        private IMessageBus bus;

        public GameObject taskContainer;

        public float startTime { get; protected set; }

        public bool bootCompleted { get; set; }

        [HideInInspector]
        [Inject]
        public TaskManagerSettings settings;

        protected List<Task> tasks = new List<Task>();

        public void StartTasks()
        {
            bootCompleted = false;

            startTime = Time.realtimeSinceStartup;

            bus.Notify(new LoadingStartEvent(startTime));
            // Cleared before collecting, so calling StartTasks again does not keep tasks from an
            // earlier run.
            tasks.Clear();

            if (taskContainer != null)
            {
                foreach (Transform child in taskContainer.transform)
                {
                    // Only direct children of taskContainer are collected, and each is expected to
                    // carry a Task.
                    tasks.Add(child.GetComponent<Task>());
                }
            }

            foreach (Task t in tasks)
            {
                // Set before the wait begins, because Complete reads the manager's startTime when
                // logging is on.
                t.taskManager = this;
                t.WaitDependencies();
            }

            StartCoroutine(WaitBootCompleted());
        }

        /// <summary>
        /// Stops the boot poll first so no LoadingEndEvent fires for a stopped run, then resets
        /// every task.
        /// </summary>
        public void StopTasks()
        {
            StopAllCoroutines();

            for (int e = 0; e < tasks.Count; e++)
            {
                tasks[e].StopTask();
            }
        }

        private IEnumerator WaitBootCompleted()
        {
            bool tasksRunning;
            do
            {
                tasksRunning = false;
                // With no boot tasks, the loop ends after one interval.
                yield return new WaitForSeconds(settings.checkCompletedTaskInterval);

                foreach (Task task in tasks)
                {
                    if (task.isBoot && !task.completed)
                    {
                        tasksRunning = true;
                    }
                }
            } while (tasksRunning);

            bootCompleted = true;
            bus.Notify(new LoadingEndEvent(Time.realtimeSinceStartup, Time.realtimeSinceStartup - startTime));
            OnBootTasksCompleted();
        }

        /// <summary>
        /// Sums progress and maximum over boot tasks only. Example: progress 0.5 and 1 with maxima
        /// 1 and 1 gives 1.5 / 2 = 0.75.
        /// </summary>
        public float GetBootProgress()
        {
            float advance = 0;
            float maxAdvance = 0;
            foreach (Task task in tasks)
            {
                if (task.isBoot)
                {
                    advance = advance + task.valueProgress;
                    maxAdvance = maxAdvance + task.valueMaxProgress;
                }
            }

            // Returns 0 when nothing has progressed. This also covers having no boot tasks, where
            // maxAdvance is 0 and 0/0 would give NaN.
            if (advance == 0f)
            {
                return 0f;
            }

            return advance / maxAdvance;
        }

        /// <summary>
        /// Subclass hook, called after LoadingEndEvent is published.
        /// </summary>
        protected virtual void OnBootTasksCompleted()
        {
        }

    }

}

/*
 * Settings asset created from the editor menu. It gives the task system its polling interval and
 * its log switch, both serialized and exposed read-only.
 */
using UnityEngine;

namespace zaltanix.taskmanager
{
    [CreateAssetMenu(fileName = "TaskManagerSettings", menuName = "Zaltanix/Task Manager Settings")]
    public class TaskManagerSettings: ScriptableObject
    {
        public float checkCompletedTaskInterval
        {
            get { return _checkCompletedTaskInterval; }
        }

        [SerializeField]
        protected float _checkCompletedTaskInterval = 0.016f;

        public bool enableTaskLogs
        {
            get { return _enableTaskLogs; }
        }

        [SerializeField]
        protected bool _enableTaskLogs = false;
    }
}

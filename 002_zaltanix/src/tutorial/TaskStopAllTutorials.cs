/*
 * Task that finds every loaded TaskInitTutorial in the scene, stops each one's tutorial, then
 * completes immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using zaltanix.audio;
using zaltanix.taskmanager;


namespace zaltanix.tutorial
{
	public class TaskStopAllTutorials : Task
	{

		protected override void DoStart()
		{
			TaskInitTutorial[] tasks = FindObjectsOfType<TaskInitTutorial>();
			if (tasks != null) {
				foreach (var task in tasks) {
					task.StopTutorial();
				}
			}

			Complete();
		}
	}
}

/*
 * Builds the three task kinds and fills in their body and error handler through one shared step.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zaltanix.Kernel.Tasking
{
	public class MicroTaskFactory
	{
		public static MicroTask CreateMicroTask(Action taskToRun, Action<object> taskOnError = null)
		{
			return PopulateTask(new MicroTask(), taskToRun, taskOnError);
		}

		public static AsyncMicroTask CreateAsyncMicroTask(Action taskToRun, Action<object> taskOnError = null)
		{
			// The cast holds because PopulateTask returns the instance it was given.
			return (AsyncMicroTask)PopulateTask(new AsyncMicroTask(), taskToRun, taskOnError);
		}

		public static CoroutineMicroTask CreateCoroutineMicroTask(MonoBehaviour monob, Func<Action<object>, IEnumerator> taskToRun, Action<object> taskOnError = null)
		{
			return (CoroutineMicroTask)PopulateTask(new CoroutineMicroTask(monob), taskToRun, taskOnError);
		}

		static MicroTask PopulateTask(MicroTask task, Delegate taskToRun, Action<object> taskOnError)
		{
			// Without a handler the default is used, and it throws from inside the task's catch,
			// so the failure surfaces from Run.
			if (taskOnError == null)
				taskOnError += DefaultErrorAction;

			// The handler is combined after the one the task already has, so a coroutine task
			// still sets its fail flag first.
			task.taskOnError = (Action<object>)Delegate.Combine(task.taskOnError, taskOnError);

			// Coroutine tasks take a factory that returns an enumerator, and the others take a
			// plain action; a delegate of the wrong type fails this cast.
			if (task is CoroutineMicroTask)
				(task as CoroutineMicroTask).taskToRun = (Func<Action<object>, IEnumerator>)taskToRun;
			else
				task.taskToRun = (Action)taskToRun;

			return task;
		}

		static void DefaultErrorAction(object e)
		{
			throw new Exception("task failed");
		}
	}
}

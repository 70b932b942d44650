using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using zaltanix.tutorial;

namespace Player
{
    /// <summary>
    /// The tutorial: the market scene's framework tutorial slot, started by TaskInitTutorial on
    /// enter, bound under its progress id by the scene's DITutorialControllersInstaller, and
    /// TaskStopAllTutorials on exit. The market ships no FSM asset for the framework
    /// tutorial (its graphs are made in the PlayMaker editor), so the slot completes at once.
    /// </summary>
    public class TutorialPart : HostPart
    {
        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitTutorial", typeof(TaskInitTutorial))
            {
                IsBoot = false,
                Setup = t =>
                {
                    var tutorialObject = new GameObject("Tutorial");
                    tutorialObject.transform.SetParent(t.transform, false);
                    var tutorial = tutorialObject.AddComponent<TutorialController>();
                    tutorial.tutorialId = "market";
                    ((TaskInitTutorial)t).tutorial = tutorial;
                },
            });
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var installer = root.gameObject.AddComponent<DITutorialControllersInstaller>();
            installer.tutorials = root.GetComponentsInChildren<TaskInitTutorial>(true).Select(t => t.tutorial).ToArray();
            root.GetComponent<SceneContext>().Installers.Add(installer);
        }

        public override void AddMarketExitTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskStopAllTutorials", typeof(TaskStopAllTutorials)) { IsBoot = false });
        }
    }
}

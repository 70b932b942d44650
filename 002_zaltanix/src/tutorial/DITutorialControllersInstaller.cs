/*
 * Zenject installer that registers each TutorialController assigned in the inspector as an
 * instance binding keyed by its progressId, so consumers can inject a specific tutorial by that
 * id.
 */
using UnityEngine;
using Zenject;

using Zaltanix.Core.Game.Base.Model.Progress;

using zaltanix.tutorial.actions;


namespace zaltanix.tutorial
{
    public class DITutorialControllersInstaller : MonoInstaller
    {
        public TutorialController[] tutorials;

        public override void InstallBindings()
        {
            for (int i = 0; i < tutorials.Length; i++) {
                TutorialController tutorial = tutorials[i];
                string id = tutorial.progressId;
                Container.Bind<TutorialController>().WithId(id).FromInstance(tutorial);
            }
        }
    }
}

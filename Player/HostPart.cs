using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Player
{
    /// <summary>
    /// How one part of the game joins the start: its settings assets, bindings, installers, tasks
    /// and scene objects. The host finds every HostPart of the Player (one file each in
    /// Player/Parts) and calls them in Order.
    /// </summary>
    public abstract class HostPart
    {
        public GameHost Host { get; internal set; }

        public virtual int Order { get { return 0; } }

        /// <summary>The settings assets (ScriptableObjects) the part's objects inject.</summary>
        public virtual void CreateSettings(DiContainer container) { }

        /// <summary>Project-wide bindings and objects that outlive scenes (under the project object).</summary>
        public virtual void BindProject(DiContainer container, Transform project) { }

        /// <summary>The part's project installers (MonoInstallers on the project object).</summary>
        public virtual void AddProjectInstallers(ProjectContext context, Transform project) { }

        public virtual void AddBootTasks(List<TaskSpec> tasks) { }

        public virtual void AddBootSceneEnterTasks(List<TaskSpec> tasks) { }

        public virtual void BuildBootScene(Transform root, DiContainer container) { }

        public virtual void AddMarketEnterTasks(List<TaskSpec> tasks) { }

        public virtual void AddMarketExitTasks(List<TaskSpec> tasks) { }

        /// <summary>The market scene's objects (and its SceneContext installers, on root).</summary>
        public virtual void BuildMarketScene(Transform root, DiContainer container) { }
    }
}

using UnityEngine;
using Zenject;
using Zaltanix.Core.Game;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Frameworks.Assertion.Installers;
using Zaltanix.Frameworks.Assertion.Systems;

namespace Player
{
    /// <summary>
    /// Assertions: the DebugSettings asset (the web call engine's delays and the assertion
    /// settings, as the asset holds them) and the assertion system's installer on the project.
    /// The system hooks the log while the project lives; the host disposes it with the project.
    /// </summary>
    public class AssertionPart : HostPart
    {
        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            var debugSettings = ScriptableObject.CreateInstance<DebugSettings>();
            debugSettings.WebCallEngineSettings = new WebCallJsonEngineSettings();
            debugSettings.AssertionSystem = new AssertionSystemSettings();
            context.ScriptableObjectInstallers.Add(debugSettings);
            context.Installers.Add(project.gameObject.AddComponent<DiAssertionSystemInstaller>());
        }
    }
}

using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenject;
using zaltanix.game;
using zaltanix.gameeditor;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Game.Installers;

namespace Player
{
    /// <summary>
    /// Items, characters, chests, assets, authentication and the game editor: the atlas and game
    /// editor settings assets, the asset manager (bundles, atlases, Resources), the editor sign-in
    /// and TaskAuthenticate in the boot, and the GameEditor object of the boot scene.
    /// </summary>
    public class ItemsPart : HostPart
    {
        public override void CreateSettings(DiContainer container)
        {
            container.BindInstance(ScriptableObject.CreateInstance<CustomAtlasSettings>());
            // The asset holds both layouts with their default sizes.
            var editorSettings = ScriptableObject.CreateInstance<GameEditorSettings>();
            foreach (string layout in new[] { "desktopUI", "mobileUI" })
            {
                typeof(GameEditorSettings).GetField(layout, BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(editorSettings, new PlatformGameEditorSettings());
            }
            container.BindInstance(editorSettings);
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            container.BindAllInterfacesAndSelf<AssetManager>().To<AssetManager>().AsSingle();
            container.Bind<IAuthenticationSystem>().To<EditorAuthenticationSystem>().AsSingle();
            // The game editor's CoreServer menu resolves its echo call straight from the container.
            container.Bind<zaltanix.coreserver.calls.CallEcho>().AsTransient();

            // The debug game editor lives beside the project objects, across scenes.
            var editor = new GameObject("GameEditor");
            editor.transform.SetParent(project, false);
            editor.AddComponent<GameEditor>();
            editor.AddComponent<GameEditorRegister>();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The palette asset the installer's field points at.
            var colors = project.gameObject.AddComponent<DIColorLibraryInstaller>();
            colors.colorLibrary = ScriptableObject.CreateInstance<ColorLibrary>();
            // The palette's entries the research cards name.
            colors.colorLibrary.colors = new[]
            {
                new ColorLibrary.ColorEntry { key = "researchGreyLabel", color = new Color(0.6f, 0.6f, 0.6f) },
                new ColorLibrary.ColorEntry { key = "researchGoldLabel", color = new Color(1f, 0.8f, 0.2f) },
                new ColorLibrary.ColorEntry { key = "researchBrownLabel", color = new Color(0.45f, 0.3f, 0.15f) },
                new ColorLibrary.ColorEntry { key = "researchLightBrownLabel", color = new Color(0.7f, 0.5f, 0.3f) },
            };
            context.Installers.Add(colors);
            // Characters, players and chests (their warehouses come with the game data).
            context.Installers.Add(project.gameObject.AddComponent<DICharacterInstaller>());
            context.Installers.Add(project.gameObject.AddComponent<DIPlayerInstaller>());
            context.Installers.Add(project.gameObject.AddComponent<DIChestInstaller>());
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskAuthenticate", typeof(TaskAuthenticate), "TaskInitLocale"));
        }
    }
}

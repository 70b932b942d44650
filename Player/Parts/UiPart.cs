using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.game;
using zaltanix.game.ui;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.Tasks;

namespace Player
{
    /// <summary>
    /// Menus, popups, camera and the splash screen: the boot scene's splash with its enter button,
    /// the market's enter tasks that fill it and start the audio, its selection system and the exit
    /// task that disables it.
    /// </summary>
    public class UiPart : HostPart
    {
        public override void BuildBootScene(Transform root, DiContainer container)
        {
            var splashObject = new GameObject("SplashScreen");
            splashObject.transform.SetParent(root, false);
            splashObject.AddComponent<Canvas>();
            var splash = splashObject.AddComponent<SplashScreen>();
            splash.canvasGroup = splashObject.AddComponent<CanvasGroup>();
            splash.downloadingText = AddText(splashObject.transform, "DownloadingText");
            splash.errorText = AddText(splashObject.transform, "ErrorText");
            splash.userInfoText = AddText(splashObject.transform, "UserInfoText");
            var button = new GameObject("EnterButton");
            button.transform.SetParent(splashObject.transform, false);
            splash.enterButton = button.AddComponent<Button>();
            splash.sceneId = GameHost.MarketSceneId;

            // The popup the splash shows when the server asks for a newer version.
            var popupObject = new GameObject("NewVersionPopup");
            popupObject.transform.SetParent(splashObject.transform, false);
            popupObject.AddComponent<CanvasGroup>();
            var popup = popupObject.AddComponent<NewVersionPopup>();
            SetField(popup, "_versionLabel", AddText(popupObject.transform, "VersionLabel"));

            var refresh = root.GetComponentInChildren<TaskRefreshSplashScreen>(true);
            refresh.splashScreen = splash;
            SetField(refresh, "_newVersionPopup", popup);
            // The boot's bundle download tells its errors on the splash.
            Object.FindObjectOfType<zaltanix.kernel.TaskLoadBundles>().splashScreen = splash;
        }

        /// <summary>The splash's refresh presses its enter button: it takes the game to the market.</summary>
        public override void AddBootSceneEnterTasks(List<TaskSpec> tasks)
        {
            tasks.RemoveAll(t => t.Name == "TaskEnterMarket");
            // The splash stays on screen a moment before its refresh takes the game on.
            tasks.Add(new TaskSpec("TaskWaitSplash", typeof(zaltanix.kernel.TaskWait)) { Setup = t => ((zaltanix.kernel.TaskWait)t).secondsToWait = 1f });
            tasks.Add(new TaskSpec("TaskRefreshSplashScreen", typeof(TaskRefreshSplashScreen), "TaskWaitSplash"));
        }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitAudio", typeof(TaskInitAudio)));
            tasks.Add(new TaskSpec("TaskInitUserInfo", typeof(TaskInitUserInfo))
            {
                // The splash of the boot scene, which stays loaded under the market.
                Setup = t => SetField(t, "_splashScreen", Object.FindObjectOfType<SplashScreen>()),
            });
        }

        public override void AddMarketExitTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskDisableSelectSystem", typeof(TaskDisableSelectSystem)));
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var select = new GameObject("SelectSystem");
            select.transform.SetParent(root, false);
            container.BindInstance(select.AddComponent<SelectSystem>());
        }

        private static TextMeshProUGUI AddText(Transform parent, string name)
        {
            var o = new GameObject(name);
            o.transform.SetParent(parent, false);
            return o.AddComponent<TextMeshProUGUI>();
        }

        /// <summary>Sets a serialized private field as the scene file would.</summary>
        private static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}

/*
 * Boots the Player in a GameHost, then drives the debug game editor with a held mouse button and
 * simulated GUI presses, reading back the labels that GUI.drawnTexts records. The second test
 * checks that TaskAuthenticate keeps the boot open until the injected sign-in system answers. Both
 * tests share the static Input.mouseHeld and GUI state and wait for the market first.
 */
using Player;
using UnityEngine;
using Xunit;
using zaltanix.game.ui;
using zaltanix.gameeditor;

namespace Game.Tests
{
    /// <summary>
    /// The debug game editor and the sign-in task as the Player boots them.
    /// </summary>
    public class GameEditorTests
    {
        [Fact]
        public void ALongPressOpensTheEditorAndItsCoreServerMenuEchoes()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            // The editor singleton is read only after the boot has reached the market.
            GameEditor editor = GameEditor.instance;

            // Button 0 stays held across both waits. After 0.5 s the editor is still hidden, and
            // after 1.1 s in all it shows, so the press threshold lies between the two.
            Input.mouseHeld.Add(0);
            host.Wait(0.5f);
            Assert.False(editor.isShown);
            host.Wait(0.6f);
            Input.mouseHeld.Remove(0);
            Assert.True(editor.isShown);

            // The short wait lets the GUI draw before its labels are compared. Assert.Equal also
            // checks their order.
            host.Wait(0.1f);
            Assert.Equal(new[] { "TestUI", "CoreServer", "InApp", "PlayerInfo" }, GUI.drawnTexts);
            GUI.Press("CoreServer");
            host.Wait(0.1f);
            // Before any echo call, the CoreServer menu shows "Not sent".
            Assert.Contains("Not sent", GUI.drawnTexts);
            GUI.Press("Echo");
            // The echo goes to the server and back, so the label is polled for up to 5 s.
            Assert.True(host.WaitUntil(() => GUI.drawnTexts.Contains("echo success"), 5f));

            GUI.Press("TestUI");
            host.Wait(0.1f);
            GUI.Press("TestUI2");
            host.Wait(0.1f);
            Assert.Contains("Back", GUI.drawnTexts);
            GUI.Press("Back");
            host.Wait(0.1f);
            // Back returns to the parent menu, TestUI.
            Assert.Equal("TestUI", editor.GetCurrentMenu().name);
            // A negative value shown in a number field keeps its sign.
            Assert.Equal(-2.5f, GameEditorUI.FloatField("Float", -2.5f));
        }

        /// <summary>
        /// Keeps the error callback and never calls it, so authentication stays pending until the
        /// test calls fail.
        /// </summary>
        private class PendingSignIn : Zaltanix.Core.Game.Authentication.IAuthenticationSystem
        {
            public System.Action<string> fail;
            public string SocialNetworkName => "Test";
            public void Authenticate(System.Action<string> onSucceed, System.Action<string> onError) { fail = onError; }
            public bool IsAuthenticated() => false;
            public string GetUserId() => null;
            public void SignOff() { }
        }

        [Fact]
        public void TaskAuthenticateWaitsForTheSignInAnswer()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            // The boot's own TaskAuthenticate has already completed. A second manager running only
            // that task is built below.
            var booted = host.Kernel.tasks.taskContainer.transform.Find("TaskAuthenticate").GetComponent<zaltanix.taskmanager.Task>();
            Assert.True(booted.completed);

            var signIn = new PendingSignIn();
            // A child container lets the PendingSignIn binding apply only to this manager.
            var container = new Zenject.DiContainer(host.Container);
            container.Bind<Zaltanix.Core.Game.Authentication.IAuthenticationSystem>().FromInstance(signIn);
            var manager = GameHost.BuildTaskManager(new GameObject("Test").transform, "Tasks",
                new System.Collections.Generic.List<TaskSpec> { new TaskSpec("TaskAuthenticate", typeof(zaltanix.game.TaskAuthenticate)) });
            container.InjectGameObject(manager.gameObject);
            manager.StartTasks();
            host.Wait(0.2f);
            Assert.NotNull(signIn.fail);
            // While the sign-in is pending, the boot does not complete.
            Assert.False(manager.bootCompleted);
            // An error answer still ends the task, and the boot then completes.
            signIn.fail("no network");
            Assert.True(host.WaitUntil(() => manager.bootCompleted, 2f));
        }
    }
}

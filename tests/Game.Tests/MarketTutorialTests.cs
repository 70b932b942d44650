using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;
using zaltanix.input;

namespace Game.Tests
{
    /// <summary>The market's tutorials (TutorialSystem, TutorialsController, their PlayMaker actions) in the Player's market.</summary>
    public class MarketTutorialTests
    {
        private static GameHost Market(out GameplaySystem gameplay, out TutorialSystem tutorials)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            gameplay = host.Find<GameplaySystem>();
            tutorials = host.SceneContainer(GameHost.MarketSceneName).Resolve<TutorialSystem>();
            return host;
        }

        private static int ProgressCalls(GameHost host)
        {
            host.Wait(0.5f);
            lock (ServerPart.LocalServer.Received) return ServerPart.LocalServer.Received.Count(c => c.Contains("Progress/Set"));
        }

        [Fact]
        public void ANewGameStartsTheFirstTutorialWhichTheFirstShopFinishesAndWhichNeverStartsAgain()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out TutorialSystem tutorials);
            TutorialsController controller = tutorials.Controller;
            Assert.Equal(ETutorial.Basic, controller.CurrentTutorial);
            Assert.Equal("BuildShop", controller.CurrentController.ActiveStateName);
            Assert.Equal(1, PlayerPrefs.GetInt("Basic"));
            // The FSM's variables hold the scene's objects.
            Assert.Same(gameplay.MarketSystem.View.GeneralManager, controller.GetSceneObjectReference("GENERAL_MANAGER"));
            Assert.NotNull(controller.GetSceneObjectReference("CHECKOUT"));

            // The shop built reaches the FSM through TutorialEvents; the chain runs to its end.
            gameplay.GetMarketModel().money = 1e9;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            Assert.True(host.WaitUntil(() => tutorials.IsCompleted(ETutorial.MoneyVans), 3f));
            Assert.True(tutorials.IsCompleted(ETutorial.Basic));
            Assert.False(controller.IsPlayingAnyTutorial);
            Assert.False(tutorials.ShouldStartTutorial(ETutorial.Basic));
        }
    }
}

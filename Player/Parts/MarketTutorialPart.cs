using System;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;
using Zaltanix.IdleMarket.Tutorial;
using Zenject;

namespace Player
{
    /// <summary>
    /// The market's tutorials as the market scene holds them: the tutorial settings asset lists
    /// every ETutorial with its steps, and the TutorialsController holds one PlayMakerFSM per
    /// tutorial. The graphs are PlayMaker editor assets; each is built here with the fewest
    /// states the tutorial needs to run: Basic waits for the first shop to be built, then
    /// completes its last step and hands on to the next tutorial, and so on to MoneyVans; the
    /// bakery and evolution tutorials (started by the money they wait for) complete and finish.
    /// On a new game the scene's launcher starts the first tutorial.
    /// </summary>
    public class MarketTutorialPart : HostPart
    {
        public override int Order { get { return 315; } }

        /// <summary>Steps of each tutorial, as the settings asset holds them.</summary>
        public static readonly ETutorial[] Chain =
        {
            ETutorial.Basic, ETutorial.UpgradeShop, ETutorial.UpgradeParking, ETutorial.UpgradeCheckout, ETutorial.MoneyVans,
        };

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The settings asset: every tutorial, Basic with its two steps, the others one.
            TutorialInstaller installer = root.GetComponent<SceneContext>().ScriptableObjectInstallers.OfType<TutorialInstaller>().Single();
            var tutorials = Enum.GetValues(typeof(ETutorial)).Cast<ETutorial>().Where(t => t != ETutorial.None)
                .Select(t => new Tutorial { Id = t, Steps = t == ETutorial.Basic ? 2 : 1 }).ToArray();
            SetField(installer, "_settings", new TutorialSystem.Settings { Tutorials = tutorials });

            // One FSM per tutorial under the controller, with the variables TutorialsController fills.
            TutorialsController controller = root.GetComponentInChildren<TutorialsController>(true);
            var settings = tutorials.Select(t => new TutorialsController.Setting { Tutorial = t.Id, Controller = Fsm(controller.transform, t.Id) }).ToArray();
            SetField(controller, "_settings", settings);

            // The dialog as its prefab holds it: a line's reveal rate, and the background button
            // under the name the tutorial's input lock lets through.
            TutorialDialog dialog = controller.GetComponentInChildren<TutorialDialog>(true);
            SetField(dialog, "_charactersPerSecond", 30);
            ((Component)GetField(dialog, "_backgroundButton")).gameObject.name = "TutorialBackgroundButton";

            // The scene's launcher (after the controller, which hides every FSM on Start).
            var launcher = new GameObject("TutorialLauncher");
            launcher.transform.SetParent(root, false);
            launcher.AddComponent<TutorialLauncher>();
        }

        private static PlayMakerFSM Fsm(Transform parent, ETutorial tutorial)
        {
            var go = new GameObject(tutorial + "Tutorial");
            go.transform.SetParent(parent, false);
            // Inactive until its tutorial starts (the controller's StartTutorial injects its actions).
            go.SetActive(false);
            PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
            foreach (string name in new[] { "FRUIT_SHOP", "BAKERY_SHOP", "CHECKOUT", "MONEY_VAN", "PARKING_SHOP", "PARKING_DISPLAYER", "GENERAL_MANAGER", "Car", "People" })
                fsm.FsmVariables.Add(name, new FsmGameObject());

            int index = Array.IndexOf(Chain, tutorial);
            FsmStateAction last = index >= 0 && index < Chain.Length - 1
                ? new StartTutorial { Tutorial = Chain[index + 1] }
                : new FinishTutorial { Tutorial = tutorial };
            if (tutorial == ETutorial.Basic)
            {
                // A new game has no money: the player is given the first shop's build cost (FRUIT's
                // 10 in gamedata.json) to build it by tapping.
                var build = new FsmState("BuildShop", new CompleteTutorialStep { Tutorial = tutorial, Step = 1 }, new Zaltanix.IdleMarket.Market.EnsureMinimumMoney { Money = 10 })
                {
                    Transitions = new[] { new FsmTransition("Shop/BUILD", "Done") },
                };
                fsm.Fsm.States = new[] { build, new FsmState("Done", new CompleteTutorialStep { Tutorial = tutorial, Step = 2 }, last) };
            }
            else
            {
                fsm.Fsm.States = new[] { new FsmState("Done", new CompleteTutorialStep { Tutorial = tutorial, Step = 1 }, last) };
            }
            return fsm;
        }

        private static object GetField(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static void SetField(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }

    /// <summary>
    /// Stands in for the market scene's launcher graph: once the market has started, the first
    /// tutorial is started when the TutorialSystem says it should.
    /// </summary>
    public class TutorialLauncher : MonoBehaviour
    {
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private Zaltanix.IdleMarket.GameplaySystem _gameplay;

        private System.Collections.IEnumerator Start()
        {
            yield return new WaitUntil(() => _gameplay.GetMarketModel() != null);
            if (_tutorialSystem.ShouldStartTutorial(ETutorial.Basic)) _tutorialSystem.StartTutorial(ETutorial.Basic);
        }
    }
}

/*
 * Tracks each tutorial's progress as a single last-completed step number. The number is held on
 * the Tutorial entries from Settings, mirrored to PlayerPrefs under the tutorial's enum name and,
 * on a tutorial's final step, sent to the server as a progress chapter level. Construction loads
 * the PlayerPrefs values, and SyncWithServer later replays the server level over them. During play
 * CompleteStep advances progress, persists it and sends analytics. Start decisions combine
 * completion state, the enum order of earlier tutorials, market conditions and open UI, and can
 * force-complete tutorials the market already shows as achieved. Presentation calls and game
 * events are forwarded to a TutorialsController found in the scene, with events turned into
 * slash-separated names.
 */
using System;
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.progress;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI;
using GameMenu;
using HutongGames.PlayMaker;
using zaltanix.input;
using UnityEngine;
using Zenject;
// ReSharper disable ConvertToConstant.Local

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialSystem
    {
        private readonly Settings              _settings;
        /// <summary>
        /// The local player's model; its progress records are what SyncWithServer reads as the
        /// server's view of each tutorial.
        /// </summary>
        private readonly IGameDynamicModel     _gameDynamicModel;
        /// <summary>
        /// Creates the progress call that CompleteStep sends when a tutorial's final step is
        /// reached.
        /// </summary>
        private readonly CallFactory           _callFactory;
        private readonly IAnalyticsProvider    _analytics;
        private readonly SelectSystem          _selectSystem;
        private readonly GameSettings          _gameSettings;
        private readonly GameplaySystem           _gameplaySystem;
        /// <summary>
        /// Filled by Zenject field injection, which runs after the constructor, so it is not usable
        /// from there; only TryToStartMoneyRelatedTutorial uses it, while other code reaches UI
        /// through _gameplaySystem.UiSystem.
        /// </summary>
        [Inject] private UISystem              _uiSystem;

        private TutorialsController _controller;
        private FilteredInputModule _input;

        /// <summary>
        /// Looked up lazily with FindObjectOfType and cached. While no controller exists the search
        /// repeats on every access and yields null, and Unity's null check also treats a destroyed
        /// controller as missing, which triggers a new search.
        /// </summary>
        public TutorialsController Controller
        {
            get
            {
                if (_controller == null)
                {
                    _controller = GameObject.FindObjectOfType<TutorialsController>();
                }

                return _controller;
            }
        }

        /// <summary>
        /// Same lazy lookup as Controller, for the input module whose fields LockInput and
        /// UnlockInput set and clear.
        /// </summary>
        public FilteredInputModule Input
        {
            get
            {
                if (_input == null) { _input = GameObject.FindObjectOfType<FilteredInputModule>(); }

                return _input;
            }
        }

        public bool IsAnyTutorialRunning { get { return Controller.IsPlayingAnyTutorial; } }

        public TutorialSystem(Settings                settings,
                              SelectSystem            selectSystem,
                              [Inject(Id = "localplayer")] IGameDynamicModel gameDynamicModel,
                              CallFactory             callFactory, IAnalyticsProvider analytics,
                              GameSettings            gameSettings, GameplaySystem gameplaySystem)
        {
            _gameDynamicModel = gameDynamicModel;
            _callFactory      = callFactory;
            _settings         = settings;
            _analytics        = analytics;
            _selectSystem     = selectSystem;
            _gameSettings     = gameSettings;
            _gameplaySystem   = gameplaySystem;
            // Loading here puts the locally saved step counts in place before any caller asks;
            // server values only replace them when SyncWithServer is called.
            LoadFromDisk();
        }

        private void LoadFromDisk()
        {
            foreach (var tutorial in _settings.Tutorials)
            {
                LoadFromDisk(tutorial.Id);
            }
        }

        private void LoadFromDisk(ETutorial tutorialId)
        {
            var tutorial = FindTutorial(tutorialId);
            // PlayerPrefs.GetInt yields 0 for a missing key, so a tutorial never saved starts with
            // no completed step; the key is the enum name that CompleteStepLocal writes.
            if (tutorial != null) { tutorial.LastCompletedStep = PlayerPrefs.GetInt(tutorial.Id.ToString()); }
        }

        /// <summary>
        /// Server progress overrides the local value, and every step it re-marks is rewritten to
        /// PlayerPrefs.
        /// </summary>
        public void SyncWithServer()
        {
            foreach (var tutorial in _settings.Tutorials)
            {
                var progress = FindProgress(tutorial);

                Debug.Log($"#Tutorial# Tutorial {tutorial.Id} progress is at {progress}");

                // Each step from 1 up to the server level is re-marked; a level of 0 skips the
                // loop and leaves the local value in place.
                for (var step = 1; step <= progress; step++) { CompleteStepLocal(tutorial, step); }

                // For example with 4 steps and server level 4 the tutorial ends complete at 4;
                // with server level 2 and local 0 it becomes 2 and then UncompleteLocal lowers it
                // to 1, in memory only.
                if (AreAllStepsCompleted(tutorial)) { CompleteLocal(tutorial); }
                else { UncompleteLocal(tutorial); }
            }
        }

        /// <summary>
        /// Catches tutorials whose goal ShouldBeCompleted already sees in the market but whose
        /// stored steps fall short, and runs them through Complete so the remaining steps are
        /// saved, sent and reported.
        /// </summary>
        public void CompleteFinishedTutorials()
        {
            foreach (var tutorial in _settings.Tutorials)
            {
                if (!IsCompleted(tutorial.Id) &&
                    ShouldBeCompleted(tutorial.Id))
                {
                    Debug.Log($"#Tutorial# Tutorial {tutorial.Id} was not completed correctly but can't be repeated. Forcing complete now.");
                    Complete(tutorial.Id);
                }
            }
        }

        /// <summary>
        /// These presentation methods forward unchanged to the controller and share its null
        /// behaviour.
        /// </summary>
        public void ShowUiPointer(GameObject element, Vector2 value)
        {
            Controller.ShowUiPointer(element, value);
        }

        public void HideUiPointer() { Controller.HideUiPointer(); }

        public void PauseSystems() { Controller.PauseSystems(); }

        public void ResumeSystems() { Controller.ResumeSystems(); }

        public void ShowBlackCover(float duration, Action onFinished = null) { Controller.ShowBlackCover(duration, onFinished); }

        public void HideBlackCover(float duration, Action onFinished = null) { Controller.HideBlackCover(duration, onFinished); }

        public void ShowDialog(string messageKey, string sheet, TutorialDialog.Face face = TutorialDialog.Face.Normal, Action onLineDispatched = null) { Controller.ShowDialog(messageKey, sheet, face, onLineDispatched); }

        /// <summary>
        /// The wrapping lambda hands the controller a non-null callback even when onFinished is
        /// null.
        /// </summary>
        public void HideDialog(Action onFinished = null) { Controller.HideDialog(() => { onFinished?.Invoke(); }); }

        public void ShowWorldPointer(Vector3 worldPoint, Action onFinished = null) { Controller.ShowWorldPointer(worldPoint, onFinished); }

        public void HideWorldPointer(Action onFinished = null) { Controller.HideWorldPointer(onFinished); }

        /// <summary>
        /// Only the object with this name stays clickable, the selection system is filtered to
        /// INVALID and the camera is locked; UnlockInput undoes all three.
        /// </summary>
        public void LockInput(string allowedElementName)
        {
            Debug.Log($"#Input# Input locked to {allowedElementName}");
            Input.clickableObject = allowedElementName;
            _selectSystem.Filter(SelectController.eType.INVALID);
            LockCamera();
        }

        public void LockInputToGeneratorType(SelectController.eType type)
        {
            // LockInput applies the INVALID filter first, and the Filter call after it replaces
            // that with the given generator type, so the order of these two calls matters.
            LockInput("perrico_bonico_123");
            _selectSystem.Filter(type);
        }

        /// <summary>
        /// Besides the clickable name it also clears the extra clickable objects and both touch
        /// callbacks, then removes the selection filter and unlocks the camera.
        /// </summary>
        public void UnlockInput()
        {
            Debug.Log("#Input# Input unlocked for all elements.");
            Input.clickableObject                   = null;
            Input.clickableWithoutCallbackObjects   = null;
            Input.onTouchUnhandled                  = null;
            Input.onTouchHandled                    = null;

            _selectSystem.Unfilter();
            UnlockCamera();
        }

        public void MoveCamera(Vector3 focusPoint, float duration, Action onFinish = null) { Controller.MoveCamera(focusPoint, duration, onFinish); }

        public void LockCamera() { Controller.LockCamera(); }

        public void UnlockCamera() { Controller.UnlockCamera(); }

        public void LockCameraOnElement(GameObject sceneObject) { Controller.LockCameraOnElement(sceneObject); }

        public void UnlockCameraFromSceneElement() { Controller.UnlockCameraFromSceneElement(); }

        public CarController SpawnCar() { return Controller.SpawnCar(); }

        /// <summary>
        /// The current popup and menu are closed first so the tutorial the controller starts is not
        /// shown under open UI.
        /// </summary>
        public void StartTutorial(ETutorial tutorial)
        {
            Debug.Log($"#Tutorial# Starting tutorial {tutorial}");

            // Close any UI Menu before Tutorial Start
            this._gameplaySystem.UiSystem.Popups.HideCurrentPopup();
            this._gameplaySystem.UiSystem.HideCurrentMenu();


            Controller.StartTutorial(tutorial);
        }

        public void FinishTutorial(ETutorial tutorial)
        {
            Debug.Log($"#Tutorial# Finishing tutorial {tutorial}");
            // Progress is recorded through Complete, with saving, server call and analytics,
            // before the controller winds the tutorial down.
            Complete(tutorial);
            Controller.FinishTutorial(tutorial);
        }

        /// <summary>
        /// Not a pure check: a tutorial whose goal is already met is completed here and then
        /// reported as not to start. Basic starts whenever incomplete; the upgrade and money van
        /// tutorials wait only for every earlier tutorial; bakery and evolution also need no
        /// visible menu, popup or running tutorial plus the market's permission; unlisted ids never
        /// start.
        /// </summary>
        public bool ShouldStartTutorial(ETutorial tutorial)
        {
            Debug.Log($"#Tutorial# Checking if {tutorial} should start.");

            if (ShouldBeCompleted(tutorial) &&
                !IsCompleted(tutorial))
            {
                Complete(tutorial);
            }

            if (IsCompleted(tutorial))
            {
                Debug.Log($"#Tutorial# {tutorial} is already completed.");
                return false;
            }

            switch (tutorial)
            {
                case ETutorial.Basic:
                    return true;
                case ETutorial.UpgradeShop:
                case ETutorial.UpgradeParking:
                case ETutorial.UpgradeCheckout:
                case ETutorial.MoneyVans:
                    return ArePreviousTutorialsCompleted(tutorial);
                case ETutorial.BuildBackery:
                {
                    if (!ArePreviousTutorialsCompleted(tutorial)) { return false; }

                    if(_gameplaySystem.UiSystem.HasMenuVisible)         { return false; }
                    if(_gameplaySystem.UiSystem.HasPopupVisible)        { return false; }
                    if(Controller.IsPlayingAnyTutorial)                 { return false; }

                    var shouldStart = _gameplaySystem.MarketSystem.CanBuildBakery;

                    return shouldStart;
                }
                case ETutorial.Evolution:
                {
                    if (!ArePreviousTutorialsCompleted(tutorial)) { return false; }

                    if(_gameplaySystem.UiSystem.HasMenuVisible)         { return false; }
                    if(_gameplaySystem.UiSystem.HasPopupVisible)        { return false; }
                    if(Controller.IsPlayingAnyTutorial)                 { return false; }

                    var shouldStart = _gameplaySystem.MarketSystem.CanEvolveMarket;
                    return shouldStart;
                }
                default:
                {
                    Debug.Log($"#Tutorial# No condition definned for tutorial {tutorial} start. Avoiding start.");
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads market models by fixed ids, which must exist since each result is used directly.
        /// Examples: FRUIT at level 2 completes UpgradeShop; PARKING with 2 employees or at level 2
        /// completes UpgradeParking; CHECKOUT2 or BAKERY at level 1 or more complete theirs. Basic,
        /// MoneyVans and Evolution always return false here.
        /// </summary>
        public bool ShouldBeCompleted(ETutorial tutorial)
        {
            switch (tutorial)
            {
                case ETutorial.Basic:
                    return false;
                case ETutorial.UpgradeShop:
                {
                    var fruitGenerator = _gameplaySystem.MarketSystem.FindModel("FRUIT");
                    if (fruitGenerator.level > 1) { return true; }
                    return false;
                }
                case ETutorial.UpgradeParking:
                {
                    var parking = _gameplaySystem.MarketSystem.FindModel("PARKING");

                    if (parking.TotalEmployees > 1) { return true; }
                    if (parking.level > 1) { return true; }
                    return false;
                }
                case ETutorial.UpgradeCheckout:
                {
                    var checkout = _gameplaySystem.MarketSystem.FindModel("CHECKOUT2");
                    if (checkout.level > 0) { return true; }
                    return false;
                }
                case ETutorial.MoneyVans:
                    return false;
                case ETutorial.BuildBackery:
                {
                        var bakery = _gameplaySystem.MarketSystem.FindModel("BAKERY");
                        if (bakery.level > 0) { return true; }
                        return false;
                    }
                case ETutorial.Evolution:
                   _gameplaySystem.MarketSystem.GetModel();
                   return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs after a menu closes and when money is added, and does nothing while a menu or popup
        /// is shown. BuildBackery is tried before Evolution, so at most one of them starts per
        /// call, and the quantities popup is only the fallback when neither should start.
        /// </summary>
        private void TryToStartMoneyRelatedTutorial(){
            if(_gameplaySystem.UiSystem.HasMenuVisible)           { return; }
            if(_gameplaySystem.UiSystem.HasPopupVisible)          { return; }

            // Captured before either StartTutorial call, so it reflects the state at entry; the
            // popup branch is only reached when no tutorial started in this call.
            var isPlayingAnyTutorial = IsAnyTutorialRunning;
            var canShowQuantitiesPopup = this._uiSystem.Popups.CanShowQuantitiesPopup;
            var money = _gameplaySystem.MarketSystem.GetMoney();
            var hasEnoughMonex = money >= 1e15;

            if (ShouldStartTutorial(ETutorial.BuildBackery)){
                StartTutorial(ETutorial.BuildBackery);
            }
            else if (ShouldStartTutorial(ETutorial.Evolution)){
                StartTutorial(ETutorial.Evolution);
            }
            else if (!isPlayingAnyTutorial && canShowQuantitiesPopup && hasEnoughMonex) {
                // Show the informative popup of Monex currency introduction
                _uiSystem.Popups.ShowQuantitiesPopup();
            }
        }

        /// <summary>
        /// Stops at the first tutorial, in Settings order, that should start. Because
        /// ShouldStartTutorial may complete tutorials along the way, calling this can change saved
        /// progress.
        /// </summary>
        public bool ShouldStartAnyTutorial()
        {
            for (var t = 0; t < _settings.Tutorials.Length; t++)
            {
                var tutorialId = _settings.Tutorials[t].Id;

                if (ShouldStartTutorial(tutorialId))
                {
                    Debug.Log($"#Tutorial# Tutorial {tutorialId} should start.");
                    return true;
                }
            }

            return false;
        }

        public bool AreAllStepsCompleted(ETutorial tutorialId) { return AreAllStepsCompleted(FindTutorial(tutorialId)); }

        /// <summary>
        /// Null, which FindTutorial returns for an id absent from Settings, counts as not complete;
        /// a LastCompletedStep equal to or above Steps counts as complete, e.g. 5 of 5 or 6 of 5.
        /// </summary>
        public static bool AreAllStepsCompleted(Tutorial tutorial)
        {
            if (tutorial == null)                                  { return false; }
            if (tutorial.LastCompletedStep < tutorial.Steps) { return false; }
            return true;
        }

        /// <summary>
        /// The int overloads cast straight to ETutorial, so any integer is accepted; a value with
        /// no tutorial in Settings is reported as not complete here.
        /// </summary>
        public bool AreAllStepsCompleted(int tutorialId)
        {
            return this.AreAllStepsCompleted((ETutorial) tutorialId);
        }

        public bool IsCompleted(ETutorial tutorialId)
        {
            return IsCompleted(FindTutorial(tutorialId));
        }

        /// <summary>
        /// Starts at LastCompletedStep; that step already counts as done, so only the steps after
        /// it are completed.
        /// </summary>
        public void Complete(ETutorial tutorialId)
        {
            var tutorial = FindTutorial(tutorialId);

            if (tutorial == null)
            {
                Debug.LogError($"#Tutorial# No tutorial with id {tutorialId} is defined. Ignoring 'Complete' operation.");
            }
            else if (!tutorial.IsCompleted)
            {
                // Each step goes through CompleteStep, so already recorded steps are skipped,
                // analytics fire once per newly completed step and the final step reaches the
                // server.
                for (var step = tutorial.LastCompletedStep; step <= tutorial.Steps; step++)
                {
                    CompleteStep(tutorialId, step);
                }
            }
        }

        public bool IsStepCompleted(ETutorial tutorialId, int step) { return IsStepCompleted(FindTutorial(tutorialId), step); }

        public bool IsStepCompleted(int tutorialId, int step)
        {
            return this.IsStepCompleted((ETutorial) tutorialId, step);
        }

        /// <summary>
        /// Because progress is one number, completing step 3 of 5 also makes steps 1 and 2 count as
        /// done, and completing the last step directly finishes the tutorial. The server hears only
        /// about the final step, as the chapter's level, and both results of that call are ignored.
        /// </summary>
        public void CompleteStep(ETutorial tutorialId, int step)
        {
            var tutorial    = FindTutorial(tutorialId);

            // Repeated calls for a recorded step are ignored.
            if (!IsStepCompleted(tutorial, step))
            {
                CompleteStepLocal(tutorial, step);

                var isLastStep  = IsLastStep(tutorial, step);

                // Reads the value just written, so this holds exactly when step is at or beyond
                // Steps; CompleteLocal then sets LastCompletedStep to Steps.
                if (AreAllStepsCompleted(tutorialId))
                {
                    CompleteLocal(tutorial);
                    SendTutorialFinishedAnalytic(tutorialId);
                }

                if (isLastStep)
                {
                    Debug.Log($"#Tutorial# Saving tutorial progress in server for step {step}/{tutorial.Steps}");
                    var callProgressSet = _callFactory.Create<CallProgressSet>();
                    callProgressSet.chapter = tutorial.ProgressId;
                    callProgressSet.currentLevel = step;
                    callProgressSet.Call(call => { }, call => { });
                }

                SendStepCompletedAnalytic(tutorial, step);
                SendTutorialStepCompletedAnalytic(tutorialId, step);

                // The Start event depends on step 1 being newly completed here, so it is sent
                // after that step's own events, and a tutorial whose first recorded step is above
                // 1 never sends it.
                if (step == 1)
                {
                    SendTutorialStartedAnalytic(tutorialId);
                }
            }
        }

        public int FindCheckpoint(ETutorial tutorialId) { return FindCheckpoint(FindTutorial(tutorialId)); }

        /// <summary>
        /// The checkpoint is the last completed step itself, so a caller resumes after it; tutorial
        /// must not be null.
        /// </summary>
        private static int FindCheckpoint(Tutorial tutorial) { return tutorial.LastCompletedStep; }

        private static void CompleteLocal(Tutorial tutorial)
        {
            Debug.Log($"#Tutorial# Completing tutorial {tutorial.Id}");
            tutorial.LastCompletedStep = tutorial.Steps;
        }

        private static void UncompleteLocal(Tutorial tutorial)
        {
            Debug.Log($"#Tutorial# Tutorial {tutorial.Id} as uncomplete.");
            // Lowers the in-memory value by one without writing PlayerPrefs, so the saved value
            // can differ until the next CompleteStepLocal.
            tutorial.LastCompletedStep--;
        }

        private static void CompleteStepLocal(Tutorial tutorial, int step)
        {
            tutorial.LastCompletedStep = step;
            // The key is the enum name, the same one LoadFromDisk reads at construction.
            PlayerPrefs.SetInt($"{tutorial.Id.ToString()}", step);
            Debug.Log($"#Tutorial# Completed step {step} of tutorial {tutorial.Id}");
        }

        private static bool IsCompleted(Tutorial tutorial)
        {
            return AreAllStepsCompleted(tutorial);
        }

        /// <summary>
        /// A step counts as done once it or a later step has been recorded.
        /// </summary>
        private static bool IsStepCompleted(Tutorial tutorial, int step)
        {
            return tutorial.LastCompletedStep >= step;
        }

        private static bool IsLastStep(Tutorial tutorial, int step) { return step == tutorial.Steps; }

        private Zaltanix.Core.Game.Base.Model.Progress.ProgressDynamicModel FindTutorialProgressInstance(string id)
        {
            return _gameDynamicModel.GetProgressByTemplateId(id);
        }

        private int FindProgress(ETutorial tutorialId)
        {
            var tutorial = FindTutorial(tutorialId);
            return FindProgress(tutorial);
        }

        private int FindProgress(Tutorial tutorial) { return FindProgress(tutorial.ProgressId); }

        private int FindProgress(string progressId)
        {
            var instance = FindTutorialProgressInstance(progressId);

            // A missing progress record on the model is treated as level 0, meaning no step done
            // on the server.
            var progress = instance != null ? instance.currentLevel : 0;
            return progress;
        }

        #region Utilities

        private Tutorial FindTutorial(ETutorial tutorialId)
        {
            foreach (var t in _settings.Tutorials)
            {
                if (t.Id == tutorialId) { return t; }
            }

            return null;
        }

        /// <summary>
        /// Relies on enum order: every integer from Basic up to, but not including, the given
        /// tutorial is checked, and a value with no entry in Settings counts as incomplete and
        /// blocks the start.
        /// </summary>
        private bool ArePreviousTutorialsCompleted(ETutorial tutorial)
        {
            for (var t = ETutorial.Basic; t < tutorial; t++)
            {
                if (!IsCompleted(t))
                {
                    Debug.Log($"#Tutorial# Tutorial {t} is not yet completed.");
                    return false;
                }
            }

            return true;
        }

        #endregion

        private void SendStepCompletedAnalytic(Tutorial tutorial, int step)
        {
            // Packs id and step into one number, e.g. id 3 and step 7 give 3007; ids stay distinct
            // only while step is below 1000.
            var eventIdValue = (int) tutorial.Id * 1000 + step;

            var category = new[] {"Tutorial"};

            var designEvent = new DesignEvent(eventIdValue.ToString(), categories: category);

            _analytics.SendEvent(designEvent);
        }

        private void SendTutorialStepCompletedAnalytic(ETutorial tutorial, int step)
        {
            var tutorialName = tutorial.ToString();

            var category = new[] {"Tutorial", tutorialName, "Steps"};

            // Formatted with two digits, so step 3 is sent as 03.
            var designEvent = new DesignEvent(step.ToString("00"), categories: category);

            _analytics.SendEvent(designEvent);
        }

        private void SendTutorialStartedAnalytic(ETutorial tutorial)
        {
            var tutorialName = tutorial.ToString();

            var category = new[] {"Tutorial", tutorialName};

            var designEvent = new DesignEvent("Start", categories: category);

            _analytics.SendEvent(designEvent);
        }

        private void SendTutorialFinishedAnalytic(ETutorial tutorial)
        {
            var tutorialName = tutorial.ToString();

            var category = new[] {"Tutorial", tutorialName};

            var designEvent = new DesignEvent("Finish", categories: category);

            _analytics.SendEvent(designEvent);
        }

        #region Signal Callbacks

        /// <summary>
        /// Controller event names are joined from these parts, for example Ui/ then Open/ then the
        /// menu name, or Product/ then the product id then /UPGRADED.
        /// </summary>
        private const string PeopleEventCategory   = "People/";
        private const string UiEventCategory       = "Ui/";
        private const string UiOpenEventCategory   = "Open/";
        private const string UiCloseEventCategory  = "Close/";
        private const string ProductEventCategory  = "Product/";
        private const string ParkingEventCategory  = "Parking/";
        private const string EmployeeEventCategory = "Employee/";
        private const string ShopEventCategory     = "Shop/";
        private const string MoneyVanCategory      = "Money Van/";

        private const string ProductUpgradedEventName = "UPGRADED";

        private const string PeopleSpawnedFromCarEventName = "SPAWNED_FROM_CAR";
        private const string PeoplePayInCheckoutEventName  = "PAY_IN_CHECKOUT";

        private const string ParkingUpgradedEventName          = "UPGRADED";
        private const string ParkingMarketingUpgradedEventName = "MARKETING_UPGRADED";

        private const string EmployeeHiredEventName = "HIRED";

        private const string MoneyVanClaimedEventName = "CLAIMED";

        private const string ShopBuildEventName       = "BUILD";
        private const string PeopleBuyProductStartEventName = "BUY_START";
        private const string PeopleBuyProductFinishEventName = "BUY_FINISH";
        private const string PeopleCheckoutStartEventName = "CHECKOUT_START";
        private const string PeopleCheckoutFinishEventName = "CHECKOUT_FINISH";
        
        public void OnPeopleSpawnedFromCar(PeopleSpawnedFromCarEvent eventData)
        {
            // Reads the Car and People variables of the currently running FSM; only the car the
            // tutorial tracks passes, and the spawned visitor is written into People first so the
            // FSM holds it when the event arrives.
            var carRef = Controller.CurrentController.FsmVariables.GetFsmGameObject("Car");
            var peopleRef = Controller.CurrentController.FsmVariables.GetFsmGameObject("People");

            if (carRef != null && carRef.Value == eventData.Car.View.VisualObject)
            {
                if (peopleRef != null) { peopleRef.Value = eventData.People.VisualObject; }
                Controller.SendEventToController(PeopleEventCategory + PeopleSpawnedFromCarEventName);
            }
        }

        public void OnPeoplePayInCheckout(PeoplePayInCheckoutEvent eventData)
        {

            var reference = Controller.GetSceneObjectReference("People");
            // Compares against the scene object the controller holds as People, so only that one
            // visitor's payment is forwarded.
            if (reference == eventData.People.VisualObject)
            {
                Controller.SendEventToController(PeopleEventCategory + PeoplePayInCheckoutEventName);
            }
        }

        public void OnMenuOpent(MenuOpentEvent eventData)
        {
            var eventName = eventData.Menu.name;
            Controller.SendEventToController(UiEventCategory + UiOpenEventCategory + eventName);
        }

        public void OnMenuClosed(MenuClosedEvent eventData)
        {
            var eventName = eventData.Menu.name;
            Controller.SendEventToController(UiEventCategory + UiCloseEventCategory + eventName);
            
            // Closing a menu may leave the screen free for a money-related tutorial, so that check
            // runs after the close event has been sent.
            TryToStartMoneyRelatedTutorial();
        }

        public void OnProductUpgraded(ProductUpgradedEvent eventData)
        {
            // Two events are sent, a general one and one ending in the level, e.g. Product/ id
            // /UPGRADED and then the same with /2 appended, so an FSM can wait for any upgrade or
            // for a given level.
            var productId = eventData.Generator.GetId();
            var level = eventData.Level;

            // sends events with separated categories
            Controller.SendEventToController(ProductEventCategory + productId + "/" + ProductUpgradedEventName);
            Controller.SendEventToController(ProductEventCategory + productId + "/" + ProductUpgradedEventName + "/" + eventData.Level);
        }

        public void OnParkingUpgraded(ParkingUpgradedEvent eventData)
        {
            Controller.SendEventToController(ParkingEventCategory + ParkingUpgradedEventName);
        }

        public void OnParkingMarketingUpgraded(ParkingMarketingUpgradedEvent eventData)
        {
            Controller.SendEventToController(ParkingEventCategory + ParkingMarketingUpgradedEventName);
            // Same pattern as product upgrades: a general marketing event first, then one with the
            // level appended.
            Controller.SendEventToController(ParkingEventCategory + ParkingMarketingUpgradedEventName + "/" + eventData.Level);
        }

        public void OnEmployeeHire(HireEmployeeEvent eventData)
        {
            Controller.SendEventToController(EmployeeEventCategory + EmployeeHiredEventName);
        }

        public void OnMoneyVanClaimed(MoneyVanClaimedEvent eventData)
        {
            Controller.SendEventToController(MoneyVanCategory + MoneyVanClaimedEventName);
        }

        public void OnMoneyAdded(MoneyAddedEvent eventData)
        {
            // Each money gain re-runs the check, so the bakery or evolution tutorial, or the
            // popup, can appear as soon as their conditions hold.
            TryToStartMoneyRelatedTutorial();
        }

        public void OnShopBuild(ShopBuildEvent eventData)
        {
            Controller.SendEventToController(ShopEventCategory + ShopBuildEventName);
        }

        public void OnPeopleFinishesBuyingProduct(PeopleBuyProductFinishedEvent eventData)
        {
            Controller.SendEventToController(PeopleEventCategory + PeopleBuyProductFinishEventName);
        }

        public void OnPeopleStartsBuyingProduct(PeopleBuyProductStartedEvent eventData) {
            Controller.SendEventToController(PeopleEventCategory + PeopleBuyProductStartEventName);
        }
        
        public void OnPeopleCheckoutStarted(PeopleCheckoutStartedEvent obj) {
            Controller.SendEventToController(PeopleEventCategory + PeopleCheckoutStartEventName);
        }

        public void OnPeopleCheckoutFinished(PeopleCheckoutFinishedEvent obj) {
            Controller.SendEventToController(PeopleEventCategory + PeopleCheckoutFinishEventName);
        }

        #endregion

        /// <summary>
        /// The order of Tutorials sets the order of loading, syncing and ShouldStartAnyTutorial's
        /// checks; each id should appear once, since FindTutorial returns the first match.
        /// </summary>
        [Serializable] public struct Settings
        {
            public Tutorial[] Tutorials;
        }
    }
}

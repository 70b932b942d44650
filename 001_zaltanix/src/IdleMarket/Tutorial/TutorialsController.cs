/*
 * Runs scripted tutorials. Each tutorial is driven by a PlayMaker state machine, picked from the
 * inspector settings by its tutorial id. StartTutorial finishes any current tutorial and activates
 * the tutorial canvas and the chosen machine. It then injects dependencies into every state action
 * and writes scene objects (shops, checkout, money van, parking, manager) into the machine's
 * GameObject variables. Public methods show dialogs, pointers and a black cover, drive or lock the
 * camera, and pause gameplay systems. Dialog events are forwarded to callbacks stored by
 * ShowDialog. Only one tutorial is tracked as current at a time.
 */
using System;
using System.Linq;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using DG.Tweening;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.Tutorial
{
    public class TutorialsController : MonoBehaviour
    {
        #region Inspector

        /// <summary>
        /// Camera controller used for animated focus and for locking on a point or scene element.
        /// </summary>
        [SerializeField] private CameraMovementController _worldCamera;
        [SerializeField] private Image _blackCover;
        [SerializeField] private Canvas _tutorialCanvas;
        [SerializeField] private TutorialDialog _floatingDialog;
        [SerializeField] private TutorialPointer _pointer;
        [SerializeField] private TutorialWorldPointer _worldPointer;
        /// <summary>
        /// Lookups return the first row matching a tutorial, so a duplicate tutorial entry further
        /// down is never used.
        /// </summary>
        [SerializeField] private Setting[] _settings;

        /// <summary>
        /// One inspector row pairing a tutorial id with the state machine that plays it.
        /// </summary>
        [Serializable]
        public struct Setting
        {
            public ETutorial Tutorial;
            public PlayMakerFSM Controller;
        }
        #endregion


        #region Properties

        /// <summary>
        /// True only while a current controller is set and its component is active and enabled.
        /// FinishTutorial clears the controller, so this turns false from then on.
        /// </summary>
        public bool IsPlayingAnyTutorial => CurrentController != null && CurrentController.isActiveAndEnabled;
        /// <summary>
        /// Assigned by StartTutorial once a controller is found and cleared by FinishTutorial.
        /// SendEventToController, GetSceneObjectReference and two of the reference setters read it.
        /// </summary>
        public PlayMakerFSM CurrentController { get; private set; }
        /// <summary>
        /// FinishTutorial resets this to ETutorial.None.
        /// </summary>
        public ETutorial CurrentTutorial { get; private set; }
        public GameplaySystem GameplaySystem { get; private set; }
        private IMessageBusGlobalSubscriber MessageBus { get; set; }
        private DiContainer Container { get; set; }
        /// <summary>
        /// Holds the most recent hide sequence from HideUiPointer; each call overwrites it.
        /// </summary>
        private Sequence _hidePointerSequence;

        #endregion


        #region Dependencies

        /// <summary>
        /// Zenject method injection. The container is used later to inject the state actions of
        /// each started tutorial.
        /// </summary>
        [Inject]
        public void InjectDependencies(DiContainer container, IMessageBusGlobalSubscriber messageBus, GameplaySystem gameplaySystem)
        {
            MessageBus = messageBus;
            Container = container;
            GameplaySystem = gameplaySystem;
        }

        #endregion

        #region Unity

        /// <summary>
        /// Puts every tutorial element into its hidden state. The cover fades to transparent with
        /// zero duration and the pointers begin hiding.
        /// </summary>
        protected void Start()
        {
            _pointer.Initialize();
            _tutorialCanvas.gameObject.SetActive(false);
            HideDialog();
            HideBlackCover(0f);
            HideWorldPointer();
            HideUiPointer();
            SubscribeToEvents();

            // Every configured controller starts inactive, so IsPlaying reports false until
            // StartTutorial activates one.
            foreach (var setting in _settings)
            {
                setting.Controller.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Subscribes to the events of the tutorial system
        /// </summary>
        public void SubscribeToEvents()
        {
            // Existing listeners are removed first, so repeated calls never add a handler twice to
            // the dialog events.
            if (_isSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            _floatingDialog.OnClose.AddListener(OnDialogClosedEvent);
            _floatingDialog.OnLineDismissed.AddListener(OnDialogContinueEvent);
            _floatingDialog.OnLineFinishedDisplaying.AddListener(OnDialogLineFinishedDisplayingEvent);

            _isSubscribedToEvents = true;
        }

        /// <summary>
        /// Unsubscribes from the events of the tutorial system
        /// </summary>
        public void UnSubscribeToEvents()
        {
            // Returns early when not subscribed, so a second call does nothing.
            if (!_isSubscribedToEvents)
            {
                return;
            }

            _floatingDialog.OnClose.RemoveListener(OnDialogClosedEvent);
            _floatingDialog.OnLineDismissed.RemoveListener(OnDialogContinueEvent);
            _floatingDialog.OnLineFinishedDisplaying.RemoveListener(OnDialogLineFinishedDisplayingEvent);

            _isSubscribedToEvents = false;
        }


        /// <summary>
        /// Starts a tutorial if exists
        /// </summary>
        public void StartTutorial(ETutorial tutorial)
        {
            // Any current tutorial is finished first, even the one being started, so its canvas
            // and machine are reset before reactivation.
            if (CurrentController != null)
            {
                FinishTutorial(CurrentTutorial);
            }

            // Can only be true here when the requested controller is active without being current,
            // because the step above already deactivated the current one.
            if (IsPlaying(tutorial))
            {
                Debug.LogWarning($"#Tutorial# Tutorial {tutorial} is already playing. Finishing it first.");
                FinishTutorial(tutorial);
            }

            Debug.Log($"#Tutorial# Starting controller of the tutorial {tutorial}");

            // By this point any earlier tutorial has already been finished, so an unknown tutorial
            // leaves nothing playing.
            var controller = FindController(tutorial);

            if (controller == null)
            {
                Debug.LogError($"#Tutorial# No controller defined for tutorial {tutorial} in {name}");
                return;
            }

            CurrentController = controller;
            CurrentTutorial = tutorial;

            //First we activate the tutorial canvas to be sure that any animation wait frame is done correctly
            _tutorialCanvas.gameObject.SetActive(true);
            // Activating the machine's GameObject is what turns its PlayMaker component on.
            controller.gameObject.SetActive(true);

            // Each action of each state is injected through the container on every start, so a
            // restarted tutorial gets its dependencies again.
            foreach (FsmState state in controller.Fsm.States)
            {
                foreach (FsmStateAction action in state.Actions)
                {
                    Container.Inject(action);
                }
            }


            // Runs after CurrentController is assigned, because the money van and manager setters
            // read CurrentController instead of a parameter.
            SetVariables(CurrentController);

            Debug.Log($"#Tutorial# Tutorial controller for {tutorial} started successfully.");
        }


        /// <summary>
        /// Returns null when no tutorial is current, when the variable does not exist, or when the
        /// variable holds no object.
        /// </summary>
        public GameObject GetSceneObjectReference(string name)
        {
            if (CurrentController == null)
            {
                return null;
            }

            return CurrentController.FsmVariables.GetFsmGameObject(name)?.Value;
        }
        

        /// <summary>
        /// Writes only variables the machine defines. Shops are named NAME_SHOP (for example
        /// FRUIT_SHOP or PARKING_SHOP), and the other variables are CHECKOUT, MONEY_VAN,
        /// PARKING_DISPLAYER and GENERAL_MANAGER.
        /// </summary>
        private void SetVariables(PlayMakerFSM controller)
        {
            SetShopReference(controller, "FRUIT");
            SetShopReference(controller, "BAKERY");
            SetShopReference(controller, "MEAT");
            SetShopReference(controller, "FISH");
            SetShopReference(controller, "CLOTHING");
            SetShopReference(controller, "FRAGANCE");
            SetShopReference(controller, "ELECTRONICS");

            // Only the checkout with index 1 and the money van with index 0 are exposed to the
            // tutorial.
            SetCheckoutReference(controller, 1);
            SetMoneyVanReference(0);

            SetParkingReference(controller);
            SetParkingUsageDisplayerReference(controller);
            SetManagerReference();
        }

        private void SetMoneyVanReference(int index)
        {
            // When the view is missing, MONEY_VAN keeps whatever value it had.
            MoneyVanView vanView = GameplaySystem.MoneyVanSystem.FindView(index);
            if (vanView != null)
            {
                SetSceneObjectReference(CurrentController, "MONEY_VAN", vanView.VisualElement);
            }
        }

        private void SetCheckoutReference(PlayMakerFSM controller, int index)
        {
            // The generator id is the prefix plus the index, so index 1 looks up CHECKOUT1.
            GeneratorControllerBase controller1 = GameplaySystem.MarketSystem.FindController("CHECKOUT" + index);
            if (controller1 != null)
            {
                SetSceneObjectReference(controller, "CHECKOUT", controller1.View.VisualElement);
            }
        }

        /// <summary>
        /// Besides unbuilt shops, a shop with no controller or no view is also skipped, and its
        /// variable keeps its old value.
        /// </summary>
        private void SetShopReference(PlayMakerFSM controller, string name)
        {
            //We only set a reference if the shop is built
            if (GameplaySystem.MarketSystem.IsShopBuilt(name))
            {
                GeneratorControllerBase controller1 = GameplaySystem.MarketSystem.FindController(name);
                if (controller1 != null)
                {
                    if (controller1.View != null)
                    {
                        SetShopObjectReference(controller, name, controller1.View.VisualElement);
                    }
                }
            }
        }

        /// <summary>
        /// Has no null checks, so a PARKING generator with a view must exist or a
        /// NullReferenceException is thrown.
        /// </summary>
        private void SetParkingReference(PlayMakerFSM controller)
        {
            GeneratorControllerBase parkingController = GameplaySystem.MarketSystem.FindController("PARKING");
            SetShopObjectReference(controller, "PARKING", parkingController.View.VisualElement);
        }
        
        private void SetParkingUsageDisplayerReference(PlayMakerFSM controller)
        {
            // The as-cast gives null when the PARKING generator is not a ParkingController, and
            // the next line then throws on UsageDisplayer.
            ParkingController parkingController = GameplaySystem.MarketSystem.FindController("PARKING") as ParkingController;
            SetSceneObjectReference(controller, "PARKING_DISPLAYER", parkingController.UsageDisplayer.gameObject);
        }

        /// <summary>
        /// Appends _SHOP to the name, so BAKERY becomes BAKERY_SHOP.
        /// </summary>
        private void SetShopObjectReference(PlayMakerFSM controller, string name, GameObject reference)
        {
            string variableName = $"{name}_SHOP";
            SetSceneObjectReference(controller, variableName, reference);
        }

        private void SetManagerReference()
        {
            MarketView marketView = GameplaySystem.MarketSystem.View;
            SetSceneObjectReference(CurrentController, "GENERAL_MANAGER", marketView.GeneralManager);
        }

        /// <summary>
        /// Does nothing for a null machine, an empty name, a null reference, or a name the machine
        /// has no GameObject variable for. Only real writes are logged.
        /// </summary>
        private void SetSceneObjectReference(PlayMakerFSM controller, string name, GameObject reference)
        {
            if (controller == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (reference == null)
            {
                return;
            }

            FsmGameObject variable = controller.FsmVariables.GetFsmGameObject(name);
            if (variable != null)
            {
                variable.Value = reference;
                Debug.Log("#Tutorial# Set playmaker scene object variable " + name + " to " + reference.name);
            }
        }

        /// <summary>
        /// Finishes a tutorial if running
        /// </summary>
        public void FinishTutorial(ETutorial tutorial)
        {
            // Clears the current tutorial state even when a different tutorial was current, and in
            // that case the other machine stays active.
            Debug.Log($"#Tutorial# Finishing controller of tutorial {tutorial}");

            var controller = FindController(tutorial);

            // An unknown tutorial returns before anything changes, so the current tutorial stays
            // set.
            if (controller == null)
            {
                Debug.LogError($"#Tutorial# No controller defined for tutorial {tutorial} in {name}");
                return;
            }

            //First we disable the tutorial canvas so that it can be re-setup
            _tutorialCanvas.gameObject.SetActive(false);
            controller.gameObject.SetActive(false);

            Debug.Log($"#Tutorial# Tutorial controller for {tutorial} finished successfully.");

            CurrentController = null;
            CurrentTutorial = ETutorial.None;
        }

        /// <summary>
        /// Returns if an specific tutorial is playing
        /// </summary>
        public bool IsPlaying(ETutorial tutorial)
        {
            // Uses activeInHierarchy, so a controller under an inactive parent counts as not
            // playing.
            var controllerSetting = FindController(tutorial);
            return controllerSetting != null && controllerSetting.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Activates the cover, then fades its alpha to 1 over duration seconds and calls
        /// onFinished when the fade ends.
        /// </summary>
        public void ShowBlackCover(float duration = 1f, Action onFinished = null)
        {
            _blackCover.gameObject.SetActive(true);
            _blackCover.DOFade(1f, duration).OnComplete(() => { onFinished?.Invoke(); });
        }

        public void HideBlackCover(float duration = 1f, Action onFinished = null)
        {
            // The cover stays active until the fade completes, and only then is it deactivated and
            // onFinished called.
            _blackCover.DOFade(0f, duration).OnComplete(() =>
            {
                _blackCover.gameObject.SetActive(false);
                onFinished?.Invoke();
            });
        }

        /// <summary>
        /// Show the dialog in screen with the desired message, face and event when the text has been displayed
        /// and event when the player clicks to continue
        /// </summary>
        public void ShowDialog(string messageKey, string sheet, TutorialDialog.Face face = TutorialDialog.Face.Normal,
            Action onLineDispatched = null, Action onLineFinishedDisplaying = null)
        {
            // Replaces any callbacks left by an earlier dialog. The listeners added in
            // SubscribeToEvents forward the dialog's dismissed and finished-displaying events to
            // these callbacks.
            OnDialogLineDismissed = onLineDispatched;
            OnDialogLineFinishedDisplaying = onLineFinishedDisplaying;
            _floatingDialog.Show(messageKey, sheet, face);
        }

        /// <summary>
        /// Hides the dialog
        /// </summary>
        public void HideDialog(Action onFinished = null)
        {
            _floatingDialog.Hide(onFinished);
        }

        /// <summary>
        /// Shows the pointer at a specific position
        /// </summary>
        public void ShowPointer(Vector2 position)
        {
            _pointer.ShowPointerAt(position);
        }

        /// <summary>
        /// Shows the pointer aimed at a UI element
        /// </summary>
        public void ShowUiPointer(GameObject element, Vector2 offset)
        {
            // The pointer is activated first, since HideUiPointer leaves it inactive. A pending
            // hide is stopped so that it does not deactivate the pointer shown here.
            _hidePointerSequence?.Kill();
            _pointer.gameObject.SetActive(true);
            _pointer.ShowPointerOver(element, offset);
        }

        /// <summary>
        /// Hides the pointer
        /// </summary>
        public void HideUiPointer()
        {
            // Hides the pointer at once and deactivates its GameObject one second later. The
            // sequence is tagged with the id UI and stored so that ShowUiPointer can kill it.
            Sequence sequence = DOTween.Sequence();
            _hidePointerSequence = sequence;
            sequence.SetId("UI");
            sequence.AppendCallback(() => { _pointer.Hide(); });
            sequence.AppendInterval(1);
            sequence.AppendCallback(() => { _pointer.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Shows a pointer over a world position
        /// </summary>
        public void ShowWorldPointer(Vector3 worldPoint, Action onFinished = null)
        {
            // The pointer is activated before Show because HideWorldPointer leaves it inactive.
            _worldPointer.gameObject.SetActive(true);
            _worldPointer.Show(worldPoint, onFinished);
        }

        /// <summary>
        /// Hides the pointer aimed at the world
        /// </summary>
        public void HideWorldPointer(Action onFinished = null)
        {
            // Deactivation and onFinished both wait for the pointer's own hide callback.
            _worldPointer.Hide(() =>
            {
                _worldPointer.gameObject.SetActive(false);
                onFinished?.Invoke();
            });
        }


        /// <summary>
        /// Pauses the game systems
        /// </summary>
        public void PauseSystems()
        {
            GameplaySystem.Pause();
        }

        /// <summary>
        /// Resumes the game systems
        /// </summary>
        public void ResumeSystems()
        {
            GameplaySystem.Resume();
        }

        /// <summary>
        /// Moves the camera to an specific position in world
        /// </summary>
        public void MoveCamera(Vector3 focusPoint, float duration, Action onFinish = null)
        {
            // onFinish is passed straight to the camera controller's animated focus.
            _worldCamera.FocusOnWorldPointAnimated(focusPoint, duration, onFinish);
        }

        public void LockCamera()
        {
            _worldCamera.Lock();
        }

        public void UnlockCamera()
        {
            _worldCamera.Unlock();
        }

        public void LockCameraOnElement(GameObject sceneObject)
        {
            _worldCamera.LockOnElement(sceneObject);
        }

        /// <summary>
        /// Calls the same Unlock as UnlockCamera.
        /// </summary>
        public void UnlockCameraFromSceneElement()
        {
            _worldCamera.Unlock();
        }

        public bool IsCameraLocked => _worldCamera.IsLocked;

        #endregion

        
        

        #region Private methods

        /// <summary>
        /// Asks the market system to create a normal car with people, passing 1, and returns that
        /// car's controller.
        /// </summary>
        public CarController SpawnCar()
        {
            return GameplaySystem.MarketSystem.CreateNormalCarWithPeople(1);
        }

        /// <summary>
        /// Scans the settings in order and returns the first matching row's controller, or null
        /// when none matches.
        /// </summary>
        private PlayMakerFSM FindController(ETutorial tutorial)
        {
            foreach (var setting in _settings)
            {
                if (setting.Tutorial == tutorial)
                {
                    return setting.Controller;
                }
            }

            return null;
        }

        /// <summary>
        /// Ignored when no tutorial is current; otherwise the event name is sent to the current
        /// machine.
        /// </summary>
        public void SendEventToController(string eventName)
        {
            if (CurrentController == null)
            {
                return;
            }

            CurrentController.SendEvent(eventName);
        }

        #endregion

        #region Listeners

        private void OnDialogClosedEvent()
        {
            OnDialogClosed?.Invoke();
        } 

        private void OnDialogLineFinishedDisplayingEvent()
        {
            OnDialogLineFinishedDisplaying?.Invoke();
        }

        private void OnDialogContinueEvent()
        {
            OnDialogLineDismissed?.Invoke();
        }

        #endregion

        #region Events

        /// <summary>
        /// Invoked by the dialog listeners above. ShowDialog sets the first two callbacks, and a
        /// null callback is simply skipped.
        /// </summary>
        protected Action OnDialogLineFinishedDisplaying;
        protected Action OnDialogLineDismissed;
        protected Action OnDialogClosed;

        #endregion

        #region Components

        /// <summary>
        /// Guards the subscribe and unsubscribe pair so the dialog listeners are registered at most
        /// once.
        /// </summary>
        private bool _isSubscribedToEvents = false;

        #endregion
    }
}

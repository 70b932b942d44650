/*
 * Provides a lazily created singleton panel named "InApp" for the game editor that tests native
 * store purchases, in-app purchases and in-game purchases. Enable resolves the kernel and the
 * three purchase systems from the scene's Zenject container when none is held, then closes every
 * section and resets scrolling; Disable drops all of them so the next Enable resolves them again.
 * DrawEditor draws three collapsible sections inside one scroll view. Each section shows its
 * system's last purchase result and one button per product, and pressing a button starts a
 * purchase whose result is only logged.
 */
using zaltanix.corebase;
using zaltanix.gameeditor;
using zaltanix.inapp;
using zaltanix.kernel;
using UnityEngine;
using Zenject;

namespace zaltanix.game.ui
{

    public class InAppGameEditorMenu : IGameEditorMenu {

        private static InAppGameEditorMenu _instance;
        /// <summary>
        /// Created on first access; the setter is private.
        /// </summary>
        public static InAppGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                    _instance = new InAppGameEditorMenu();

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        private DiContainer _container;

        private Kernel _kernel;
        private INativeInAppSystem _nativeInAppSystem;
        private IInAppSystem _inAppSystem;
        private IInGameSystem _inGameSystem;

        public string name
        {
            get => "InApp";
        }
        public bool showInMenuBar
        {
            get => true;
        }

        private Vector2 _inAppServerScrollViewPos = new Vector2(0f, 0f);

        private bool _skusCollapsibleOpen = false;
        private bool _inAppsCollapsibleOpen = false;
        private bool _inGamesCollapsibleOpen = false;

        /// <summary>
        /// Remember the most recently clicked in-app or in-game model; they are set just before the
        /// matching purchase starts.
        /// </summary>
        private InAppStaticModel _currentInApp = null;
        private InGameStaticModel _currentInGame = null;

        /// <summary>
        /// Resolution happens only while _container is null, meaning on first use or after Disable;
        /// a second Enable keeps the earlier references.
        /// </summary>
        public void Enable()
        {
            if (_container == null)
            {
                _container = Object.FindObjectOfType<SceneContext>().Container;
                _kernel = _container.Resolve<Kernel>();
                _nativeInAppSystem = _container.Resolve<INativeInAppSystem>();
                _inAppSystem = _container.Resolve<IInAppSystem>();
                _inGameSystem = _container.Resolve<IInGameSystem>();
            }

            _inAppServerScrollViewPos = Vector2.zero;

            _inGamesCollapsibleOpen = _inAppsCollapsibleOpen = _skusCollapsibleOpen = false;
        }

        public void Disable()
        {
            _container = null;
            _kernel = null;
            _nativeInAppSystem = null;
            _inAppSystem = null;
            _inGameSystem = null;
        }

        /// <summary>
        /// Each section is a StartCollapse/EndCollapse pair, and EndCollapse is called whether or
        /// not the section is open, so the pairs stay balanced every frame.
        /// </summary>
        public void DrawEditor()
        {
            GameEditorSettings settings = GameEditor.instance.settings;
            _inAppServerScrollViewPos = GUILayout.BeginScrollView(_inAppServerScrollViewPos, GUILayout.Width(settings.menuWidth), GUILayout.Height(settings.menuHeight));

            _skusCollapsibleOpen = GameEditorUI.StartCollapse("Skus", _skusCollapsibleOpen);
            if (_skusCollapsibleOpen)
            {
                SkusInfo();
            }
            GameEditorUI.EndCollapse();

            _inAppsCollapsibleOpen = GameEditorUI.StartCollapse("InApps", _inAppsCollapsibleOpen);
            if (_inAppsCollapsibleOpen)
            {
                InAppsInfo();
            }
            GameEditorUI.EndCollapse();

            _inGamesCollapsibleOpen = GameEditorUI.StartCollapse("InGames", _inGamesCollapsibleOpen);
            if (_inGamesCollapsibleOpen)
            {
                InGamesInfo();
            }
            GameEditorUI.EndCollapse();

            GUILayout.EndScrollView ();
        }

        public void DrawGizmos()
        {
          
        }

        /// <summary>
        /// A result outside the four listed cases shows no status label. Each sku button calls the
        /// native system's Purchase, and the result only goes to the log.
        /// </summary>
        void SkusInfo()
        {
            switch (_nativeInAppSystem.lastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("Native InApp canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("Native InApp error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("Native InApp in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("Native InApp success");
                    break;
            }

            InAppSettings settings = _nativeInAppSystem.settings;
            string[] skus = _nativeInAppSystem.Skus;
            foreach (string sku in skus)
            {
                if (GUILayout.Button(sku))
                {
                    _nativeInAppSystem.Purchase(sku, (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("native inapp result: " + result);
                    });
               }
            }
        }

        /// <summary>
        /// Products come from the kernel's game data, one button per in-app labelled code followed
        /// by the id in parentheses, e.g. "C(7)". The purchase is made with the string "STANDARD".
        /// </summary>
        void InAppsInfo()
        {
            switch (_inAppSystem.LastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("InApp canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("InApp error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("InApp in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("InApp success");
                    break;
            }

            IGameStaticModel staticModel = _kernel.gameData;
            
            foreach (string inAppId in staticModel.InApps)
            {
                InAppStaticModel model = staticModel.GetInApp(inAppId);
                if (GUILayout.Button(model.code + "(" + model.id + ")"))
                {
                    _currentInApp = model;

                    _inAppSystem.Purchase(_currentInApp, "STANDARD", (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("inapp result: " + result);
                    });
                }
            }
        }

        /// <summary>
        /// Same layout as InAppsInfo, driven by the in-game list and purchased with the string
        /// "Editor".
        /// </summary>
        void InGamesInfo()
        {
            switch (_inGameSystem.LastPurchaseResult)
            {
                case PURCHASE_RESULT.CANCEL:
                    GUILayout.Label("InGame canceled");
                    break;
                case PURCHASE_RESULT.ERROR:
                    GUILayout.Label("InGame error");
                    break;
                case PURCHASE_RESULT.IN_PROCESS:
                    GUILayout.Label("InGame in process");
                    break;
                case PURCHASE_RESULT.SUCCESS:
                    GUILayout.Label("InGame success");
                    break;
            }

            IGameStaticModel staticModel = _kernel.gameData;

            foreach (string inGameId in staticModel.InGames)
            {
                InGameStaticModel model = staticModel.GetInGame(inGameId);
                if (GUILayout.Button(model.code + "(" + model.id + ")"))
                {
                    _currentInGame = model;

                    _inGameSystem.Purchase(_currentInGame, "Editor", (PURCHASE_RESULT result) =>
                    {
                        Debug.Log("ingame result: " + result);
                    });
                }
            }
        }

    }

}

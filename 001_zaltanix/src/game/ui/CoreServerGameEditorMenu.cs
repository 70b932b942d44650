/*
 * Provides a lazily created singleton panel named "CoreServer" for the game editor's menu bar that
 * runs an echo test against the server. Enable resets the scroll position and status text and,
 * when no container is held, fetches the scene's Zenject container. Disable drops the container
 * and resolved references, so the next Enable looks them up again. DrawEditor draws a scroll view
 * sized from GameEditor settings holding an Echo button whose callbacks update the status label
 * beside it.
 */
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.engine;
using zaltanix.gameeditor;
using UnityEngine;
using Zenject;

namespace zaltanix.game.ui
{

    public class CoreServerGameEditorMenu : IGameEditorMenu {

        private static CoreServerGameEditorMenu _instance;
        /// <summary>
        /// Created on first access; the setter is private, so outside code cannot replace the
        /// instance.
        /// </summary>
        public static CoreServerGameEditorMenu instance
        {
            get
            {
                if (_instance == null)
                    _instance = new CoreServerGameEditorMenu();

                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        private DiContainer _container;

        public string name
        {
            get => "CoreServer";
        }

        public bool showInMenuBar
        {
            get => true;
        }

        private Vector2 _coreServerScrollViewPos = new Vector2(0f, 0f);

        private IWebCallEngine _webEngine;
        private CallEcho _callEcho;

        private string _echoText;

        public void Enable()
        {
            _coreServerScrollViewPos = Vector2.zero;
            _echoText = "Not sent";

            if (_container == null)
            {
                _container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
                _webEngine = _container.Resolve<IWebCallEngine>();
            }
        }

        public void Disable()
        {
            _container = null;
            _webEngine = null;
            _callEcho = null;
        }

        public void DrawEditor()
        {
            CoreServerInfo();
        }

        public void DrawGizmos()
        {

        }

        private void CoreServerInfo()
        {
            GameEditorSettings settings = GameEditor.instance.settings;
            _coreServerScrollViewPos = GUILayout.BeginScrollView(_coreServerScrollViewPos, GUILayout.Width(settings.menuWidth), GUILayout.Height(settings.menuHeight));

            EchoCallInfo();

            GUILayout.EndScrollView ();
        }

        void EchoCallInfo()
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Echo"))
            {
                _echoText = "Sent, not replied";
                // A CallEcho is resolved from the container on each press; its success or failure
                // callback later replaces the "Sent, not replied" text.
                _callEcho = _container.Resolve<CallEcho>();
                _callEcho.voice = "Echo test string";
                _callEcho.Call((call) => {
                    _echoText = "echo success";
                },
                (call) => {
                    _echoText = "echo fail";
                });
            }
            GUILayout.Label(_echoText);
        
            GUILayout.EndHorizontal();
        }

    }

}

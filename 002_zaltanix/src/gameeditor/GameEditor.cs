/*
 * Runs an in-game debug editor drawn with IMGUI, shown or hidden by holding the primary mouse
 * button still for a second in the editor or in debug builds. Menus register themselves by name.
 * Buttons on the top bar start a fresh navigation stack, and PushMenu and PopMenu move through
 * nested menus, disabling the old menu and enabling the new one. Only one GameEditor survives as
 * the static instance. Injected settings supply every layout size, and the mobile layout is
 * selected as soon as injection happens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.gameeditor
{
    public class GameEditor : MonoBehaviour
    {
        /// <summary>
        /// Set by the first GameEditor to wake; later copies destroy their own GameObject.
        /// </summary>
        public static GameEditor instance { get; private set; }

        [Inject, HideInInspector]
        public GameEditorSettings settings;

        /// <summary>
        /// Keyed by menu name, which doubles as the top bar button label.
        /// </summary>
        private Dictionary<string, IGameEditorMenu> _menusDictionary;
        /// <summary>
        /// Top bar buttons are drawn in registration order.
        /// </summary>
        private List<IGameEditorMenu> _menuBarMenusList;
        private bool _isGUIStyleApplied;

        private const float TOGGLE_PRESS_TIME = 1.0f;
        /// <summary>
        /// A squared distance of 4 means the pointer must move less than 2 pixels during the hold.
        /// </summary>
        private const float MAX_PRESS_DISTANCE_SQR = 4.0f;
        private float _pressTime;
        private Vector3 _startPressPosition;
        private bool _pressHandled;

        public bool isShown { get; set; }
        public bool isLeftPaneOpen {get { return isMenuSelected; }}

        public bool isMenuSelected { get {return !String.IsNullOrEmpty(_currentMenuName); } }

        /// <summary>
        /// An empty name means no menu is open.
        /// </summary>
        private string _currentMenuName = "";

        /// <summary>
        /// Ignored before Awake creates the collections; a duplicate name makes Dictionary.Add
        /// throw.
        /// </summary>
        public void RegisterMenu(IGameEditorMenu menu)
        {
            if (_menusDictionary != null)
            {
                _menusDictionary.Add(menu.name, menu);
                if (menu.showInMenuBar)
                {
                    _menuBarMenusList.Add(menu);
                }
            }
        }

        /// <summary>
        /// Returns null when no menu is open or the name is not registered.
        /// </summary>
        public IGameEditorMenu GetCurrentMenu() { IGameEditorMenu tmp; _menusDictionary.TryGetValue(_currentMenuName, out tmp); return tmp; }

        private List<string> _menuStack = new List<string>();
        /// <summary>
        /// Saves the open menu on the stack, so PopMenu can return to it.
        /// </summary>
        public void PushMenu(string menuName)
        {
            if (isMenuSelected)
                _menuStack.Add(_currentMenuName);
            EnableMenu(menuName);
        }
        /// <summary>
        /// Does nothing on an empty stack, so the current menu stays open.
        /// </summary>
        public void PopMenu()
        {
            if (_menuStack.Count > 0)
            {
                int id = _menuStack.Count - 1;
                string menuToEnable = _menuStack[id];
                _menuStack.RemoveAt(id);
                EnableMenu(menuToEnable);
            }
        }

        public void StartNewMenuStack(string menuName)
        {
            _menuStack.Clear();
            PushMenu(menuName);
        }

        public void GoBack() { PopMenu(); }
        /// <summary>
        /// Clears the history, so a later back step cannot reopen an old menu.
        /// </summary>
        public void ClearMenu() { _menuStack.Clear(); EnableMenu(""); }

        /// <summary>
        /// Indexing the dictionary throws if a non-empty name was never registered.
        /// </summary>
        private void EnableMenu(string dispName)
        {
            if(isMenuSelected)
                _menusDictionary[_currentMenuName].Disable();
            _currentMenuName = dispName;
            if (isMenuSelected)
                _menusDictionary[_currentMenuName].Enable();
        }

        private void Awake()
        {
            if (GameEditor.instance != null)
            {
                GameObject.DestroyObject(this.gameObject);
                return;
			}

			instance = this;

            _menusDictionary = new Dictionary<string, IGameEditorMenu>();
            _menuBarMenusList = new List<IGameEditorMenu>();
		}

        [Inject]
        void OnInject() {
			if (settings != null)
				settings.EnableMobileUI();
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		/// <summary>
		/// With padding 5 and bar height 40, any y below 45 is inside; with the pane open and width
		/// 250, any x below 255 is too.
		/// </summary>
		public bool InGameEditor(float x, float y)
        {
            if (!isShown)
                return false;
            if (y < settings.menuBarPadding + settings.menuBarHeight)
                return true;
            if (isLeftPaneOpen && x < settings.menuWidth + settings.menuBarPadding)
                return true;
            return false;
        }

        void Update()
        {
            // Release player builds never toggle the editor.
            if (!Application.isEditor && !Debug.isDebugBuild)
                return;

            if (Input.GetMouseButton(0))
            {
				// A press time of zero marks the first held frame, so the start position is taken
				// only once per press.
				if(_pressTime == 0)
                    _startPressPosition = Input.mousePosition;
                _pressTime += Time.deltaTime;
            }
            else
            {
                _pressHandled = false;
                _pressTime = 0;
            }

            // A second of holding toggles once per press; the flag blocks repeats until the button
            // is released.
            if(!_pressHandled && _pressTime >= TOGGLE_PRESS_TIME)
            {
                _pressHandled = true;
                if((Input.mousePosition - _startPressPosition).sqrMagnitude < MAX_PRESS_DISTANCE_SQR)
                    Toggle();
            }
        }

        void Toggle()
        {
            isShown = !isShown;
        }

        void OnGUI()
        {
            if (!isShown)
                return;

            // The skin is changed once, on the first frame the editor is shown.
            if(!_isGUIStyleApplied)
            {
                _isGUIStyleApplied = true;
                RefreshGUIStyle();
            }

			GUILayout.BeginArea(new Rect(settings.menuBarPadding, settings.menuBarPadding, Screen.width - 2*settings.menuBarPadding, settings.menuBarHeight));
			GUILayout.BeginHorizontal("box");

			for (int i=0;i< _menuBarMenusList.Count;i++)
			{
				IGameEditorMenu menuInList = _menuBarMenusList[i];

				if (GUILayout.Button(menuInList.name, GUILayout.Width(settings.menuBarButtonWidth)))
				{
					// Clicking the open menu's button closes it instead of reopening it.
					if (_currentMenuName == menuInList.name)
					{
						ClearMenu();
					}
					else
					{
						StartNewMenuStack(menuInList.name);
					}
				}
			}

			GUILayout.EndHorizontal();
            GUILayout.EndArea();

            if (isMenuSelected)
			{
				// The menu pane starts at menuY, just below the top bar.
				GUILayout.BeginArea(new Rect(settings.menuBarPadding, settings.menuY, settings.menuWidth, settings.menuHeight));
				GUILayout.BeginVertical("box");
				GetCurrentMenu().DrawEditor();
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
        }

        private void RefreshGUIStyle()
        {
            int fontSize = settings.fontSize;
            int toggleSize = settings.toggleSize;

            GUI.skin.box.fontSize = fontSize;
            GUI.skin.box.wordWrap = true;

            GUI.skin.button.fontSize = fontSize;
            GUI.skin.button.wordWrap = true;

            GUI.skin.label.fontSize = fontSize;
            GUI.skin.label.wordWrap = true;

            GUI.skin.toggle.fontSize = fontSize;
            GUI.skin.toggle.wordWrap = true;

            GUI.skin.textArea.fontSize = fontSize;
            GUI.skin.textArea.wordWrap = true;

            GUI.skin.textField.fontSize = fontSize;
            GUI.skin.textField.wordWrap = true;

            GUI.skin.window.fontSize = fontSize;
            GUI.skin.window.wordWrap = true;

            // Toggles show only their image, sized by the padding value on all four sides.
            GUI.skin.toggle.border = new RectOffset(0,0,0,0);
            GUI.skin.toggle.overflow = new RectOffset(0,0,0,0);
            GUI.skin.toggle.imagePosition = ImagePosition.ImageOnly;
            GUI.skin.toggle.padding.bottom = toggleSize;
            GUI.skin.toggle.padding.right = toggleSize;
            GUI.skin.toggle.padding.left = toggleSize;
            GUI.skin.toggle.padding.top = toggleSize;
        }

        /// <summary>
        /// Gizmos come from the open menu only while the editor is shown.
        /// </summary>
        void OnDrawGizmos()
        {
            if (isShown && isMenuSelected)
                GetCurrentMenu().DrawGizmos();
        }
    }
}

/*
 * A lazily created tab named "TestUI2" that draws its own name and a Back button, which pops the
 * game editor's menu stack. Enable, Disable and DrawGizmos do nothing.
 */
using zaltanix.gameeditor;
using UnityEngine;

namespace zaltanix.game.ui
{

    /// <summary>
    /// Second test tab, reached from TestUIGameEditorMenu through the menu stack; Back returns to
    /// it.
    /// </summary>
    public class TestUIGameEditorMenu2 : IGameEditorMenu {

        private static TestUIGameEditorMenu2 _instance;
        public static TestUIGameEditorMenu2 instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TestUIGameEditorMenu2();

                return _instance;
            }
        }

        public string name
        {
            get => "TestUI2";
        }

        public bool showInMenuBar
        {
            // Returning false keeps the tab out of the menu bar, so it is reached only by a push
            // by name, as the first test tab does.
            get => false;
        }

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void DrawEditor()
        {
            GUILayout.Label(name);
            if (GUILayout.Button("Back"))
            {
                GameEditor.instance.PopMenu();
            }
        }

        public void DrawGizmos()
        {
        }
    }

}

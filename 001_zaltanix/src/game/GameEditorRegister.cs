/*
 * When the component starts, it adds five menus, each taken from its static instance, to the
 * shared GameEditor: the two test UI menus, then core server, in-app and player info.
 */
using UnityEngine;

using zaltanix.gameeditor;

namespace zaltanix.game
{
    using ui;

    public class GameEditorRegister : MonoBehaviour
    {
        void Start()
        {
            GameEditor editor = GameEditor.instance;
            editor.RegisterMenu(TestUIGameEditorMenu.instance);
            editor.RegisterMenu(TestUIGameEditorMenu2.instance);
            editor.RegisterMenu(CoreServerGameEditorMenu.instance);
            editor.RegisterMenu(InAppGameEditorMenu.instance);
            editor.RegisterMenu(PlayerInfoGameEditorMenu.instance);
        }
    }

}

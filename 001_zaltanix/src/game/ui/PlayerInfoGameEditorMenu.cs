/*
 * A single lazily created game editor tab named "PlayerInfo" is listed in the menu bar. Enable
 * looks up the user model bound under "localplayer" in the scene's container. DrawEditor writes
 * four of the model's fields as labels, and Disable drops the reference. DrawEditor reads the
 * model, so Enable must have run before it draws.
 */
using zaltanix.corebase.user;
using zaltanix.gameeditor;
using UnityEngine;
using Zenject;

namespace zaltanix.game.ui
{

    /// <summary>
    /// Game-editor tab that shows the local player's user model.
    /// </summary>
    public class PlayerInfoGameEditorMenu : IGameEditorMenu {

        private static PlayerInfoGameEditorMenu _instance;
        public static PlayerInfoGameEditorMenu instance
        {
            get
            {
                // The instance is created on the first read of this property, not before.
                if (_instance == null)
                    _instance = new PlayerInfoGameEditorMenu();

                return _instance;
            }
        }

        private UserModel _userModel;

        public string name
        {
            get => "PlayerInfo";
        }

        public bool showInMenuBar
        {
            get => true;
        }

        public void Enable()
        {
            // Resolved from the scene's SceneContext on each enable, like the other tabs.
            _userModel = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.ResolveId<UserModel>("localplayer");
        }

        public void Disable()
        {
            // Clearing the reference leaves the tab holding no model while it is disabled.
            _userModel = null;
        }

        public void DrawEditor()
        {
            // The nick and elo are read through Value, while the id and device are read directly.
            GUILayout.Label("User id: " + _userModel.id_user);
            GUILayout.Label("Nick: " + _userModel.nick.Value);
            GUILayout.Label("Device: " + _userModel.device);
            GUILayout.Label("Elo: " + _userModel.elo.Value);
        }

        public void DrawGizmos()
        {
        }
    }

}

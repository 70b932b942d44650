/*
 * A MonoBehaviour whose OnGUI is empty, so it draws nothing on any GUI pass.
 */
using UnityEngine;
using Zenject;
using zaltanix.gameeditor;
using zaltanix.corebase;
using zaltanix.kernel;
using zaltanix.coreserver.calls;

namespace zaltanix.game.ui
{

    public class GameTemplateMenu : MonoBehaviour
    {
        void OnGUI()
        {
          
        }

    }

}

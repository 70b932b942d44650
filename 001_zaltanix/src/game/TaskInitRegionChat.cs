/*
 * Puts the device language, converted to a string, into the chat controller's region, then
 * completes at once without waiting.
 */
using UnityEngine;

using Zaltanix.Core.Game.Utils;
using zaltanix.core.game.chat;
using Zenject;

namespace zaltanix.game
{
    public class TaskInitRegionChat : taskmanager.Task
    {
        [Inject]
        ChatController _chatController;
        protected override void DoStart()
        {
            Debug.Log("TaskInitRegionChat!");

            string deviceLanguage = LanguageUtil.GetDeviceLanguage().ToString();
            _chatController.chatRegion = deviceLanguage;

            Complete();
        }
    }
}

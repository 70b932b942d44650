/*
 * A Unity asset holds project-wide settings and is created through CreateAssetMenu; values saved
 * in the asset override the field initializers shown here.
 */
using Zaltanix.Core.Common;
using UnityEngine;

namespace zaltanix.corebase {
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Zaltanix/Game Settings")]
    public class GameSettings : ScriptableObject {
        public string APP_NAME = "Game template";
        public float APP_VERSION = 0.1f;
        public bool DISABLE_LOGS = false;
        public bool TUTORIAL_DISABLED = false;
        public string URL_APPSTORE = "";
        public string URL_GOOGLE_PLAY = "";
        public string GOOGLE_SENDER_ID = "";
        public int CLANS_CACHE_EXPIRATION_TIME = 60;
        /// <summary>
        /// Color.black converts implicitly to Color32.
        /// </summary>
        public Color32 NOTIFICATION_ICON_BACKGROUND_COLOR = Color.black;
        public bool DISABLE_REBUILD_WAREHOUSES_IN_QUESTS = false;
    }
}

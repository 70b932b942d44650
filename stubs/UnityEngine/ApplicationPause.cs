// Stand-in for the engine's pause and quit messages: when the device sends the app to the background or brings it back, Unity sends OnApplicationPause(bool) to every active MonoBehaviour; when the app quits, OnApplicationQuit.
using System.Linq;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The device sends the app to the background (true) or brings it back (false).</summary>
        public static void SendPause(bool paused)
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToArray())
                mb.InvokeMessage("OnApplicationPause", paused);
        }

        /// <summary>The app quits.</summary>
        public static void SendQuit()
        {
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.isActiveAndEnabled).ToArray())
                mb.InvokeMessage("OnApplicationQuit", null);
        }
    }
}

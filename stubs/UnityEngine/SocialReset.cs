// Stand-in for Unity's Social API: a new game starts on a fresh device (no signed-in user, no
// reported achievements), as the engine loop's reset clears PlayerPrefs.
namespace UnityEngine
{
    public static partial class Social
    {
        internal static void Reset()
        {
            lock (_reported) _reported.Clear();
            _active = null;
        }
    }
}

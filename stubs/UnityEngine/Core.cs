// Stand-in for Unity's core services: Debug (writes to the console), Application, Screen,
// PlayerPrefs (in memory, kept in PlayerPrefs.file when the host names one), Resources (reads the game's Resources/ folder; a missing prefab is a
// blank placeholder), TextAsset, Input (no device: what the host sets; a host's tap is the
// touch, down and up in the next frame), Profiler and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
    }

    public static partial class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        public static ILogger unityLogger { get; } = new Logger();

        /// <summary>Where the log goes; the console by default.</summary>
        public static TextWriter output = Console.Out;

        private static void Write(LogType type, object message)
        {
            // Only logEnabled is checked here; filterLogType is stored but never read, whereas
            // Unity's logger also drops messages that its filter excludes.
            if (!unityLogger.logEnabled) return;
            string text = message?.ToString() ?? "Null";
            output?.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        /// <summary>
        /// Break does nothing here; in the Unity editor it pauses play mode.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The stack trace given to listeners is always empty in this stub; Unity passes the call
        /// stack of the message.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isFocused { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.zaltanix.idlemarket";
        public static string productName { get; set; } = "IdleMarket";
        public static string companyName { get; set; } = "Zaltanix";
        public static string unityVersion { get { return "2018.4.0f1"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "zaltanix-persistent");
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        /// <summary>The URLs the game asked to open (there is no browser).</summary>
        public static readonly List<string> openedUrls = new List<string>();

        public static void OpenURL(string url) { openedUrls.Add(url); }

        public static bool quitRequested { get; private set; }

        /// <summary>
        /// Quit only records the request in quitRequested; a Unity player closes the application.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static partial class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        /// <summary>
        /// The safe area is always the whole screen here, whereas Unity reports the part of a
        /// device's screen clear of notches.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>The file the values are kept in, as Unity keeps them on disk (null: memory only).</summary>
        public static string file;

        /// <summary>
        /// Every setter and delete writes the whole file at once through Save, unlike Unity, which
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { _values[key] = value; Save(); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetFloat(string key, float value) { _values[key] = value; Save(); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetString(string key, string value) { _values[key] = value; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static void DeleteKey(string key) { _values.Remove(key); Save(); }
        public static void DeleteAll() { _values.Clear(); Save(); }
        public static void Save()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            // Each value under its type's name: {"key": {"Int32": 1}}.
            var kept = new JObject();
            foreach (var pair in _values) kept[pair.Key] = new JObject { [pair.Value.GetType().Name] = JToken.FromObject(pair.Value) };
            File.WriteAllText(file, kept.ToString());
        }

        /// <summary>A new run of the program: the values the file holds, else none.</summary>
        internal static void Reload()
        {
            _values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (JProperty pair in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                JProperty value = ((JObject)pair.Value).Properties().First();
                _values[pair.Name] = value.Name == "Int32" ? (int)value.Value : value.Name == "Single" ? (float)value.Value : (object)(string)value.Value;
            }
        }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static partial class Resources
    {
        /// <summary>The game's Resources folder (Game/Resources, copied beside the program).</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Objects the host registers under a resource path (prefabs, assets made in code).</summary>
        public static readonly Dictionary<string, Func<Object>> registered = new Dictionary<string, Func<Object>>();

        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string key = path.Replace('\\', '/');
            if (_loaded.TryGetValue(key + "|" + type.Name, out Object cached) && cached != null) return cached;
            Object result = null;
            if (registered.TryGetValue(key, out Func<Object> make))
            {
                result = make();
            }
            else if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                string file = FindFile(key);
                if (file != null) result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
            }
            // Unity's Resources.Load returns null for a path with no asset; this stub hands back a
            // placeholder for GameObject, component, ScriptableObject and other constructible
            // Object types, so a missing asset does not show up as null.
            if (result == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                // Missing art: a blank placeholder prefab, kept outside every scene.
                var go = new GameObject(Path.GetFileName(key), false, null);
                go.scene = SceneManagement.SceneManager.DontDestroyScene;
                if (typeof(Component).IsAssignableFrom(type) && type != typeof(Component)) go.AddComponent(type);
                result = go;
            }
            if (result == null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                result = ScriptableObject.CreateInstance(type);
            }
            if (result == null && !type.IsAbstract && typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && !typeof(TextAsset).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // Missing art (sprites, clips, materials): a blank placeholder.
                result = (Object)Activator.CreateInstance(type);
                result.name = Path.GetFileName(key);
            }
            if (result is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            if (result != null) _loaded[key + "|" + type.Name] = result;
            return result;
        }

        /// <summary>
        /// Always an empty array in this stub; Unity returns every asset of type T under the
        /// folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded synchronously and the request finished before it is returned,
            // whereas Unity's LoadAsync may complete over later frames.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Finish();
            return request;
        }

        private static string FindFile(string key)
        {
            if (!Directory.Exists(root)) return null;
            string direct = Path.Combine(root, key);
            if (File.Exists(direct)) return direct;
            string dir = Path.GetDirectoryName(direct);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(key) + ".*").FirstOrDefault();
        }

        public static void UnloadAsset(Object asset) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        internal static void Reset() { _loaded.Clear(); }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, LeftCommand = 310, Mouse0 = 323, Mouse1 = 324 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Input with no device: keys, buttons and touches are what the host sets.</summary>
    public static partial class Input
    {
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseHeld = new HashSet<int>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool anyKey { get { return keysHeld.Count > 0 || mouseHeld.Count > 0; } }
        public static bool anyKeyDown { get { return keysDown.Count > 0; } }
        public static int touchCount { get { return touches.Count; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Always false here, so a release is never reported; Unity returns true in the frame the
        /// key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return mouseHeld.Contains(button); }
        /// <summary>
        /// A tap makes both GetMouseButtonDown and GetMouseButtonUp true in the same frame, the one
        /// after Tap is called; Unity reports the press and the release in the frames they happen.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return _tapsNow.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return _tapsNow.Contains(button); }

        private static readonly HashSet<int> _taps = new HashSet<int>();
        private static readonly HashSet<int> _tapsNow = new HashSet<int>();

        /// <summary>A tap on the screen (the host's click): the button goes down and up in the next frame.</summary>
        public static void Tap(int button) { _taps.Add(button); }

        internal static void NextFrame()
        {
            _tapsNow.Clear();
            _tapsNow.UnionWith(_taps);
            _taps.Clear();
        }

        internal static void ResetTaps() { _taps.Clear(); _tapsNow.Clear(); }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// Every axis reads 0 and every button reads not pressed in this stub, unlike Unity, which
        /// reads the axes and buttons set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        private static uint _tempAllocatorRequested = 4 * 1024 * 1024;
        public static bool enabled { get; set; }
        public static uint GetTempAllocatorSize() { return _tempAllocatorRequested; }
        public static void SetTempAllocatorRequestedSize(uint size) { _tempAllocatorRequested = size; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object target) { }
        public static void EndSample() { }
        /// <summary>
        /// Both return the managed heap size from the garbage collector; in Unity
        /// GetTotalAllocatedMemoryLong counts the memory of Unity's own native allocators.
        /// </summary>
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
    }
}

// Stand-in for Unity's scene management: scenes are named sets of root objects; loading a scene
// asks the host (the Player) to build its objects through SceneManager.sceneBuilder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        public string name { get { return SceneManager.Info(this)?.name; } }
        public string path { get { return name; } }
        public int buildIndex { get { return SceneManager.Info(this)?.buildIndex ?? -1; } }
        public bool isLoaded { get { return SceneManager.Info(this)?.loaded ?? false; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid() { return handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.all.Where(g => g.transform.parent == null && g.scene.handle == h && h != 0).ToArray();
        }

        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        internal class SceneInfo
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        private static readonly List<SceneInfo> _scenes = new List<SceneInfo>();
        private static readonly List<Action> _pending = new List<Action>();
        private static int _nextHandle = 1;
        private static Scene _active;
        private static Scene _dontDestroy;

        /// <summary>The host's scene builder: called with a scene's name when it loads, to create its objects.</summary>
        public static Action<string> sceneBuilder;

        /// <summary>The scenes in build order (the build settings' list).</summary>
        public static List<string> buildScenes = new List<string>();

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Scene DontDestroyScene
        {
            get
            {
                if (!_dontDestroy.IsValid()) _dontDestroy = Create("DontDestroyOnLoad", -1, true);
                return _dontDestroy;
            }
        }

        /// <summary>The scene that new objects belong to: the active one (or one being built).</summary>
        internal static Scene SceneForNewObjects
        {
            get
            {
                if (_building.IsValid()) return _building;
                if (!_active.IsValid()) _active = Create("Untitled", -1, true);
                return _active;
            }
        }

        private static Scene _building;

        internal static SceneInfo Info(Scene s) { return _scenes.FirstOrDefault(i => i.handle == s.handle); }

        private static Scene Create(string name, int index, bool loaded)
        {
            var info = new SceneInfo { handle = _nextHandle++, name = name, buildIndex = index, loaded = loaded };
            _scenes.Add(info);
            return new Scene { handle = info.handle };
        }

        public static int sceneCount { get { return _scenes.Count(s => s.loaded && s.handle != _dontDestroy.handle); } }

        public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }

        public static Scene GetActiveScene() { return SceneForNewObjects; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = _active;
            _active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            SceneInfo info = _scenes.Where(s => s.loaded && s.handle != _dontDestroy.handle).ElementAt(index);
            return new Scene { handle = info.handle };
        }

        public static Scene GetSceneByName(string name)
        {
            // Unity searches only loaded scenes; this stub falls back to the most recently created
            // unloaded scene of that name, whose isLoaded is false.
            SceneInfo info = _scenes.LastOrDefault(s => s.name == name && s.loaded) ?? _scenes.LastOrDefault(s => s.name == name);
            return info == null ? default(Scene) : new Scene { handle = info.handle };
        }

        public static Scene GetSceneByBuildIndex(int index) { return GetSceneByName(NameOf(index)); }

        private static string NameOf(int index)
        {
            if (index < 0 || index >= buildScenes.Count) throw new ArgumentException("Scene index " + index + " is not in the build settings");
            return buildScenes[index];
        }

        /// <summary>Makes a scene that is already open (the one the program starts in) the active one.</summary>
        public static Scene OpenStartScene(string name)
        {
            Scene s = Create(name, buildScenes.IndexOf(name), true);
            _active = s;
            return s;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int index) { LoadScene(NameOf(index), LoadSceneMode.Single); }

        public static void LoadScene(int index, LoadSceneMode mode) { LoadScene(NameOf(index), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // As in Unity, a synchronous load completes on the next frame.
            _pending.Add(() => DoLoad(sceneName, mode, null));
        }

        public static AsyncOperation LoadSceneAsync(int index) { return LoadSceneAsync(NameOf(index), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) { return LoadSceneAsync(NameOf(index), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Unity reports progress rising towards 0.9 while loading; here it stays at 0.5 until
            // the load runs on the next ProcessPending call.
            op.progress = 0.5f;
            _pending.Add(() => DoLoad(sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(int index) { return UnloadSceneAsync(GetSceneByBuildIndex(index)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            _pending.Add(() =>
            {
                Unload(scene);
                op.Finish();
            });
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            // Unity returns false when the scene cannot be unloaded; this always returns true,
            // even for an unknown name or a scene that is already unloaded.
            Unload(GetSceneByName(sceneName));
            return true;
        }

        private static void Unload(Scene scene)
        {
            SceneInfo info = Info(scene);
            if (info == null || !info.loaded) return;
            foreach (GameObject go in scene.GetRootGameObjects()) go.DestroyNow();
            info.loaded = false;
            if (_active == scene)
            {
                SceneInfo next = _scenes.FirstOrDefault(s => s.loaded && s.handle != _dontDestroy.handle);
                _active = next == null ? default(Scene) : new Scene { handle = next.handle };
            }
            sceneUnloaded?.Invoke(scene);
        }

        private static void DoLoad(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneInfo s in _scenes.Where(s => s.loaded && s.handle != _dontDestroy.handle).ToArray())
                {
                    Unload(new Scene { handle = s.handle });
                }
            }
            // Unity refuses a scene that is not in the build settings; here any name loads with
            // buildIndex -1, and sceneBuilder decides its contents.
            Scene scene = Create(sceneName, buildScenes.IndexOf(sceneName), false);
            Scene previousBuilding = _building;
            _building = scene;
            try
            {
                sceneBuilder?.Invoke(sceneName);
            }
            finally
            {
                _building = previousBuilding;
            }
            Info(scene).loaded = true;
            // Unity raises activeSceneChanged when a load makes a scene active; this stub sets
            // _active without raising it.
            if (mode == LoadSceneMode.Single || !_active.IsValid()) _active = scene;
            sceneLoaded?.Invoke(scene, mode);
            op?.Finish();
        }

        internal static void ProcessPending()
        {
            if (_pending.Count == 0) return;
            Action[] work = _pending.ToArray();
            _pending.Clear();
            foreach (Action a in work) a();
        }

        internal static void Reset()
        {
            _scenes.Clear();
            _pending.Clear();
            _active = default(Scene);
            _dontDestroy = default(Scene);
            _building = default(Scene);
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}

// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and
// UnityEngine.AsyncOperation. A scene is a name that the host registers with a builder
// (SceneManager.RegisterScene(name, build), in build-index order); loading runs the builder, whose
// new objects belong to that scene. Single mode first destroys every root object that is not
// DontDestroyOnLoad. LoadScene takes effect at the start of the next frame, as in Unity;
// LoadSceneAsync completes over a few frames and waits at progress 0.9 while
// allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        bool m_Allow = true;
        public bool isDone => m_Done;
        public float progress => m_Progress;
        /// <summary>
        /// The priority value is only stored and has no effect on the order in which queued loads
        /// finish, unlike Unity, where it sets the order in which pending async operations are
        /// performed.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get => m_Allow; set => m_Allow = value; }
        /// <summary>
        /// A handler added after the operation has already completed is never called in this stub,
        /// whereas Unity calls such a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (m_Done) return;
            m_Progress = 1f;
            m_Done = true;
            var c = completed;
            c?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal int handle => m_Handle;
        SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public string name => Data?.name;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data != null && Data.loaded;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        internal class SceneData { public int handle; public string name; public int buildIndex; public bool loaded; }
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frames; public bool unload; public int handle; }

        internal const int DontDestroyOnLoadHandle = 1;
        static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextHandle = 2, s_Active, s_Building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetAll(); }

        /// <summary>Host: registers a scene by name (build index = registration order); build creates its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_Registered.RemoveAll(r => r.name == name);
            s_Registered.Add((name, build));
        }

        internal static SceneData Get(int h) => s_Scenes.TryGetValue(h, out var d) ? d : null;
        internal static int CurrentTargetHandle => s_Building != 0 ? s_Building : s_Active;

        internal static void ResetAll()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Scenes[DontDestroyOnLoadHandle] = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            s_Active = NewScene("Untitled", -1).handle;
            s_Building = 0;
        }

        static SceneData NewScene(string name, int index)
        {
            var d = new SceneData { handle = s_NextHandle++, name = name, buildIndex = index, loaded = true };
            s_Scenes[d.handle] = d;
            return d;
        }

        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name)
        {
            var d = s_Scenes.Values.FirstOrDefault(s => s.loaded && s.name == name && s.handle != DontDestroyOnLoadHandle);
            return new Scene(d?.handle ?? 0);
        }

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < s_Registered.Count ? s_Registered[buildIndex].name : null;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            s_Pending.Add(new Pending { name = sceneName, mode = mode, op = new AsyncOperation(), frames = 0 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation(), frames = 3 };
            s_Pending.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByName(NameOf(sceneBuildIndex)));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // For a scene that is not loaded, this stub logs an error and returns null, whereas
            // Unity throws an ArgumentException with this message.
            if (!scene.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            var p = new Pending { unload = true, handle = scene.handle, op = new AsyncOperation(), frames = 1 };
            s_Pending.Add(p);
            return p.op;
        }

        static bool Known(string name)
        {
            if (name != null && s_Registered.Any(r => r.name == name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings (registered by the host).");
            return false;
        }

        /// <summary>Called by Engine.Step at the start of each frame.</summary>
        internal static void ProcessFrame()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.frames > 0)
                {
                    p.frames--;
                    p.op.m_Progress = Math.Min(0.9f, p.op.m_Progress + 0.3f);
                    continue;
                }
                if (!p.unload && !p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; continue; }
                // Unity activates queued scenes in order: a later one waits for an earlier held one.
                if (s_Pending.IndexOf(p) > 0 && !s_Pending[0].unload && s_Pending[0] != p && !s_Pending[0].op.allowSceneActivation) continue;
                s_Pending.Remove(p);
                if (p.unload) Unload(p.handle);
                else Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Unload(int handle)
        {
            var d = Get(handle);
            if (d == null || !d.loaded) return;
            foreach (var go in World.Roots().Where(g => g.m_SceneHandle == handle).ToList())
            {
                try { World.DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
            }
            d.loaded = false;
            s_Scenes.Remove(handle);
            if (s_Active == handle)
            {
                var next = s_Scenes.Values.FirstOrDefault(s => s.loaded && s.handle != DontDestroyOnLoadHandle);
                // When the active scene is unloaded and no other scene is loaded, this stub makes
                // a fresh empty "Untitled" scene. Unity instead refuses to unload the last loaded
                // scene: it logs an error and returns null.
                s_Active = next?.handle ?? NewScene("Untitled", -1).handle;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            int index = s_Registered.FindIndex(r => r.name == name);
            var build = s_Registered[index].build;
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var h in s_Scenes.Keys.Where(k => k != DontDestroyOnLoadHandle).ToList()) Unload(h);
            }
            var d = NewScene(name, index);
            var scene = new Scene(d.handle);
            int prevBuilding = s_Building;
            s_Building = d.handle;
            try { if (build != null) World.Compose(build); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = prevBuilding; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var h in s_Scenes.Keys.Where(k => k != DontDestroyOnLoadHandle && k != d.handle).ToList()) Unload(h);
                s_Active = d.handle;
                activeSceneChanged?.Invoke(old, scene);
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}

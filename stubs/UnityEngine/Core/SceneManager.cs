// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) (Unity engine).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    /// <summary>Whether a load replaces the loaded scenes or adds to them.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>A handle to a loaded (or once loaded) scene.</summary>
    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal int handle { get { return m_Handle; } }
        public bool isLoaded { get { SceneManager.Loaded s = SceneManager.Get(m_Handle); return s != null && s.IsLoaded; } }

        public GameObject[] GetRootGameObjects()
        {
            // For a scene that is not loaded this gives the roots still tagged with its handle, or
            // an empty array, where Unity throws an ArgumentException.
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parentField == null && go.sceneHandle == m_Handle)
                    roots.Add(go);
            return roots.ToArray();
        }

        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    /// <summary>Loads and unloads scenes; the stand-in's scenes are registered builders that create objects in code.</summary>
    public static class SceneManager
    {
        internal sealed class Loaded
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool IsLoaded;
        }

        sealed class Registered
        {
            public int BuildIndex;
            public string Name;
            public Action Build;
        }

        sealed class Request
        {
            public Registered Scene;
            public LoadSceneMode Mode;
            public Loaded Unload;
            public AsyncOperation Operation;
        }

        static readonly List<Registered> registry = new List<Registered>();
        static readonly Dictionary<int, Loaded> scenes = new Dictionary<int, Loaded>();
        static readonly List<Request> requests = new List<Request>();
        static int nextHandle;
        static int activeHandle;
        static int buildingHandle;

        /// <summary>Stand-in only: names a scene and the code that builds its objects.</summary>
        public static void Register(int buildIndex, string name, Action build)
        {
            Registered r = new Registered();
            r.BuildIndex = buildIndex;
            r.Name = name;
            r.Build = build;
            registry.RemoveAll(x => x.BuildIndex == buildIndex || x.Name == name);
            registry.Add(r);
        }

        internal static Loaded Get(int handle)
        {
            Loaded s;
            return scenes.TryGetValue(handle, out s) ? s : null;
        }

        /// <summary>The scene that objects created now belong to: the one being built, else the active one.</summary>
        internal static int HandleForNewObjects()
        {
            if (buildingHandle != 0)
                return buildingHandle;
            if (activeHandle == 0)
                activeHandle = NewScene("Untitled", -1).Handle;
            return activeHandle;
        }

        static Loaded NewScene(string name, int buildIndex)
        {
            Loaded s = new Loaded();
            s.Handle = ++nextHandle;
            s.Name = name;
            s.BuildIndex = buildIndex;
            s.IsLoaded = true;
            scenes[s.Handle] = s;
            return s;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (Loaded s in scenes.Values)
                if (s.IsLoaded && s.Name == name)
                    return new Scene(s.Handle);
            return new Scene(0);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (Loaded s in scenes.Values)
                if (s.IsLoaded && s.BuildIndex == buildIndex)
                    return new Scene(s.Handle);
            return new Scene(0);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Queue(Find(sceneBuildIndex, null), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(Find(sceneBuildIndex, null), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return Queue(Find(-1, sceneName), mode);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, the stub queues the
            // unload of any loaded scene, so every scene can end up unloaded with no active scene
            // left.
            Loaded s = Get(scene.handle);
            if (s == null || !s.IsLoaded)
                return null;
            Request r = new Request();
            r.Unload = s;
            r.Operation = new AsyncOperation();
            requests.Add(r);
            return r.Operation;
        }

        static Registered Find(int buildIndex, string name)
        {
            foreach (Registered r in registry)
                if (name == null ? r.BuildIndex == buildIndex : r.Name == name)
                    return r;
            return null;
        }

        static AsyncOperation Queue(Registered scene, LoadSceneMode mode)
        {
            if (scene == null)
            {
                Debug.LogError("Scene couldn't be loaded because it has not been registered.");
                return null;
            }
            Request r = new Request();
            r.Scene = scene;
            r.Mode = mode;
            r.Operation = new AsyncOperation();
            requests.Add(r);
            return r.Operation;
        }

        /// <summary>Called at the start of each frame: does the loads and unloads asked for since the last.</summary>
        internal static void FinishPending()
        {
            while (requests.Count > 0)
            {
                Request r = requests[0];
                requests.RemoveAt(0);
                if (r.Unload != null)
                    Unload(r.Unload);
                else
                    Load(r.Scene, r.Mode);
                r.Operation.Finish();
            }
        }

        static void Unload(Loaded s)
        {
            if (!s.IsLoaded)
                return;
            foreach (GameObject go in new Scene(s.Handle).GetRootGameObjects())
                Engine.DestroyNow(go);
            s.IsLoaded = false;
            if (activeHandle == s.Handle)
            {
                activeHandle = 0;
                foreach (Loaded other in scenes.Values)
                    if (other.IsLoaded)
                    {
                        activeHandle = other.Handle;
                        break;
                    }
            }
        }

        static void Load(Registered reg, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Loaded s in new List<Loaded>(scenes.Values))
                    Unload(s);
                Time.MarkLevelLoad();
            }
            Loaded scene = NewScene(reg.Name, reg.BuildIndex);
            scene.IsLoaded = false;
            if (mode == LoadSceneMode.Single || activeHandle == 0)
                activeHandle = scene.Handle;
            int outer = buildingHandle;
            buildingHandle = scene.Handle;
            Engine.BeginDefer();
            try
            {
                reg.Build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            scene.IsLoaded = true;
            Engine.EndDefer();
            buildingHandle = outer;
        }

        internal static void Reset()
        {
            registry.Clear();
            scenes.Clear();
            requests.Clear();
            activeHandle = 0;
            buildingHandle = 0;
        }
    }
}

// Stand-in-only: the stand-in engine's frame loop and object bookkeeping (replaces the Unity player loop).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>The stand-in engine: runs frames, keeps the live objects, and does Unity's lifecycle calls.</summary>
    public static class Engine
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public bool Cancelled;
        }

        sealed class TimedDestroy
        {
            public Object Target;
            public double Due;
        }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyAtFrameEnd = new List<Object>();
        static readonly List<TimedDestroy> timedDestroys = new List<TimedDestroy>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static int deferDepth;
        static int creationCounter;
        static bool quitSent;

        /// <summary>Called once a frame after scene loads and before Start/Update (the player's input).</summary>
        public static Action InputHook;

        /// <summary>Runs one frame of 1/30 s game time.</summary>
        public static void RunFrame()
        {
            // The frame has no FixedUpdate pass and no rendering step. So WaitForEndOfFrame
            // coroutines resume right after LateUpdate. Unity's player loop calls FixedUpdate
            // ahead of Update and resumes those coroutines only after rendering.
            Time.Advance();
            SceneManager.FinishPending();
            if (InputHook != null)
            {
                try
                {
                    InputHook();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            RunStarts();
            foreach (Component c in ticking.ToArray())
                if (c.started && IsLive(c) && c.messages.Update != null)
                    Messages.Invoke(c, c.messages.Update, null);
            RunInvokes();
            Coroutine.RunDue(false);
            foreach (Component c in ticking.ToArray())
                if (c.started && IsLive(c) && c.messages.LateUpdate != null)
                    Messages.Invoke(c, c.messages.LateUpdate, null);
            Coroutine.RunDue(true);
            Input.EndFrame();
            FinishDestroys();
        }

        static bool IsLive(Component c)
        {
            return c.enableCalled && !c.destroyed;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Component c in ticking.ToArray())
                {
                    if (c.started || !IsLive(c))
                        continue;
                    c.started = true;
                    any = true;
                    object result = Messages.Invoke(c, c.messages.Start, null);
                    if (result is System.Collections.IEnumerator && c is MonoBehaviour)
                        ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
                }
                if (!any)
                    return;
            }
        }

        /// <summary>Sends OnApplicationPause(paused) then OnApplicationFocus(!paused) to every active behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (Component c in AllLiveComponents())
                if (c.messages.OnApplicationPause != null && c.awoken && c.gameObject.activeInHierarchy)
                    Messages.Invoke(c, c.messages.OnApplicationPause, new object[] { paused });
            foreach (Component c in AllLiveComponents())
                if (c.messages.OnApplicationFocus != null && c.awoken && c.gameObject.activeInHierarchy)
                    Messages.Invoke(c, c.messages.OnApplicationFocus, new object[] { !paused });
        }

        /// <summary>Sends OnApplicationQuit to every behaviour and saves PlayerPrefs (once until Reset).</summary>
        public static void Quit()
        {
            if (quitSent)
                return;
            quitSent = true;
            foreach (Component c in AllLiveComponents())
                if (c.messages.OnApplicationQuit != null && c.awoken)
                    Messages.Invoke(c, c.messages.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        /// <summary>The live GameObjects of the loaded scenes, in creation order.</summary>
        public static IEnumerable<GameObject> AllGameObjects()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                if (!gameObjects[i].destroyed)
                    yield return gameObjects[i];
        }

        /// <summary>Tests: destroys everything, forgets scenes and registries, resets time, Random (seed 0) and Input, reloads PlayerPrefs.</summary>
        public static void Reset()
        {
            deferDepth = 0;
            pending.Clear();
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parentField == null)
                    DestroyNow(go);
            gameObjects.Clear();
            ticking.Clear();
            invokes.Clear();
            destroyAtFrameEnd.Clear();
            timedDestroys.Clear();
            Coroutine.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Load();
            quitSent = false;
        }

        static IEnumerable<Component> AllLiveComponents()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.destroyed)
                    continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed)
                        yield return c;
            }
        }

        internal static int RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
            go.sceneHandle = SceneManager.HandleForNewObjects();
            return ++creationCounter;
        }

        internal static void NotifyCreated(GameObject go)
        {
            if (deferDepth > 0)
                AddPending(go);
        }

        internal static void NotifyComponentAdded(Component c)
        {
            c.messages = Messages.For(c.GetType());
            if (c.messages.Ticks)
                ticking.Add(c);
            SyncComponent(c);
        }

        /// <summary>While deferred (scene builders, Instantiate), Awake and OnEnable wait until EndDefer.</summary>
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
                return;
            deferDepth = 0;
            List<GameObject> all = new List<GameObject>();
            HashSet<GameObject> seen = new HashSet<GameObject>();
            foreach (GameObject root in pending)
                CollectTree(root.transform, all, seen);
            pending.Clear();
            // Sorting by creation order gives the deferred Awake and OnEnable calls a fixed order
            // across objects. Unity promises no order between objects.
            all.Sort((a, b) => a.creationOrder.CompareTo(b.creationOrder));
            foreach (GameObject go in all)
                SyncObject(go);
        }

        static void AddPending(GameObject go)
        {
            if (!pending.Contains(go))
                pending.Add(go);
        }

        static void CollectTree(Transform t, List<GameObject> list, HashSet<GameObject> seen)
        {
            if (seen.Add(t.gameObject))
                list.Add(t.gameObject);
            foreach (Transform child in t.children)
                CollectTree(child, list, seen);
        }

        /// <summary>After an activation change: brings every object of the tree to its Awake/OnEnable/OnDisable state.</summary>
        internal static void SyncTree(GameObject go)
        {
            if (deferDepth > 0)
            {
                AddPending(go);
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(go.transform, all, new HashSet<GameObject>());
            foreach (GameObject g in all)
                SyncObject(g);
        }

        static void SyncObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                SyncComponent(c);
        }

        internal static void SyncComponent(Component c)
        {
            GameObject go = c.gameObjectField;
            if (c.destroyed || go.destroyed)
                return;
            if (deferDepth > 0)
            {
                AddPending(go);
                return;
            }
            if (!c.awoken && go.activeInHierarchy)
            {
                c.awoken = true;
                Messages.Invoke(c, c.messages.Awake, null);
            }
            if (c.destroyed || go.destroyed)
                return;
            Behaviour b = c as Behaviour;
            bool want = c.awoken && go.activeInHierarchy && (b == null || b.enabledField);
            if (want && !c.enableCalled)
            {
                c.enableCalled = true;
                Messages.Invoke(c, c.messages.OnEnable, null);
            }
            else if (!want && c.enableCalled)
            {
                c.enableCalled = false;
                Messages.Invoke(c, c.messages.OnDisable, null);
            }
            if (!go.activeInHierarchy)
                Coroutine.StopAllOf(c);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            InvokeEntry e = new InvokeEntry();
            e.Target = target;
            e.Method = method;
            e.Due = Time.timeExact + time;
            invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (ReferenceEquals(e.Target, target) && (method == null || e.Method == method))
                    e.Cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.Cancelled || e.Due > Time.timeExact + 1e-6)
                    continue;
                if (!e.Target)
                {
                    e.Cancelled = true;
                    continue;
                }
                e.Cancelled = true;
                Messages.Call(e.Target, e.Method, null, true);
            }
            invokes.RemoveAll(x => x.Cancelled);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                TimedDestroy d = new TimedDestroy();
                d.Target = obj;
                d.Due = Time.timeExact + t;
                timedDestroys.Add(d);
                return;
            }
            if (!obj.destroyQueued)
            {
                obj.destroyQueued = true;
                destroyAtFrameEnd.Add(obj);
            }
        }

        static void FinishDestroys()
        {
            foreach (TimedDestroy d in timedDestroys.ToArray())
                if (d.Due <= Time.timeExact + 1e-6)
                {
                    timedDestroys.Remove(d);
                    QueueDestroy(d.Target, 0f);
                }
            // Objects queued for destruction only go here, after the end-of-frame coroutines have
            // run, so those coroutines still see them as live. Unity destroys them before
            // rendering, which comes ahead of WaitForEndOfFrame. Timed destroys are also checked
            // only here, once a frame.
            while (destroyAtFrameEnd.Count > 0)
            {
                Object[] batch = destroyAtFrameEnd.ToArray();
                destroyAtFrameEnd.Clear();
                foreach (Object o in batch)
                    if (!o.destroyed)
                        DestroyNow(o);
            }
            gameObjects.RemoveAll(g => g.destroyed);
            ticking.RemoveAll(c => c.destroyed);
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy for what had them, then the object counts as null.</summary>
        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go.transform, tree, new HashSet<GameObject>());
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        Disable(c);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        Kill(c);
                foreach (GameObject g in tree)
                    g.destroyed = true;
                Transform parent = go.transform.parentField;
                if (parent != null)
                    parent.children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'.");
                    return;
                }
                Disable(comp);
                Kill(comp);
                comp.gameObjectField.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void Disable(Component c)
        {
            if (!c.enableCalled)
                return;
            c.enableCalled = false;
            Messages.Invoke(c, c.messages.OnDisable, null);
        }

        static void Kill(Component c)
        {
            if (c.destroyed)
                return;
            if (c.awoken && c.messages != null)
                Messages.Invoke(c, c.messages.OnDestroy, null);
            c.destroyed = true;
            Coroutine.StopAllOf(c);
            if (c is MonoBehaviour)
                CancelInvokes((MonoBehaviour)c, null);
        }
    }
}

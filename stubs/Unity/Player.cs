// Stand-in for Unity's player loop and scene manager: Awake/OnEnable/Start/Update/LateUpdate,
// coroutines, Invoke, game time at 30 frames a second, and scenes built from what the host
// registered. Not Unity; written from the app's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Player
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly List<WWW> pending = new List<WWW>();
        internal static string activeScene = "";

        /// <summary>The host registers each scene by name: build creates its root objects. The first one starts.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static bool Net = true;
        /// <summary>Counts resets, so that stand-ins of devices start afresh with the app.</summary>
        public static int Generation { get; private set; }

        /// <summary>Destroys every object and starts again with a fresh state and data folder.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (var go in roots.ToArray()) go.DestroyTree();
            roots.Clear(); toStart.Clear(); awoken.Clear(); timers.Clear(); scenes.Clear(); loads.Clear(); pending.Clear();
            Time.Reset();
            Input.Clear();
            Net = true;
            Debug.logger.logEnabled = true;
            Application.SetDataPath(persistentDataPath);
            activeScene = "";
            SceneManager.Clear();
            Generation++;
        }

        public static void Start()
        {
            SceneManager.LoadScene(scenes[0].name);
            Frame();
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        public static IEnumerable<GameObject> Roots => roots.ToArray();

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var r in roots.ToArray())
                foreach (var t in r.GetComponentsInChildren<Transform>(true)) yield return t.gameObject;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message such as Awake or Update on a component, when it has one.</summary>
        public static void Send(Component c, string message)
        {
            var m = Method(c.GetType(), message);
            if (m == null) return;
            // The return value is dropped, so a Start or other message written as an IEnumerator
            // never runs its body here, unlike Unity, which starts such a Start as a coroutine.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (!awoken.Add(c)) return;
            Send(c, "Awake");
            if (c.destroyed) return;
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
            if (c is MonoBehaviour mb) toStart.Add(mb);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>())
                foreach (var c in t.gameObject.components.ToArray())
                {
                    if (c.destroyed || !t.gameObject.activeInHierarchy) continue;
                    if (!awoken.Contains(c)) Awaken(c);
                    else if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
                }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
                foreach (var c in t.gameObject.components.ToArray())
                {
                    if (!awoken.Contains(c)) continue;
                    if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
                    (c as MonoBehaviour)?.StopAllCoroutines();
                }
        }

        internal static void Schedule(float delay, Action action) => timers.Add((Time.time + delay, action));

        /// <summary>Runs one frame: Start, Update, timers, coroutines, LateUpdate, end of frame, scene loads.</summary>
        public static void Frame()
        {
            WaitForDownloads();
            Time.Advance();
            Input.NextFrame();
            foreach (var mb in toStart.ToArray())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                toStart.Remove(mb);
                Send(mb, "Start");
            }
            Broadcast("Update");
            foreach (var t in timers.Where(t => t.at <= Time.time + 1e-4f).ToArray())
            {
                timers.Remove(t);
                t.action();
            }
            StepAll(false);
            Broadcast("LateUpdate");
            StepAll(true);
            foreach (var op in loads.ToArray()) op.Tick();
        }

        static void Broadcast(string message)
        {
            foreach (var go in SceneObjects().ToArray())
                foreach (var c in go.components.ToArray())
                    if (c is Behaviour b && !b.destroyed && awoken.Contains(b) && b.isActiveAndEnabled) Send(b, message);
        }

        static void StepAll(bool endOfFrame)
        {
            foreach (var go in SceneObjects().ToArray())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                    foreach (var co in mb.coroutines.ToArray())
                        if (!co.done && co.endOfFrame == endOfFrame && (endOfFrame || Time.frameCount > co.frame) && (co.waitUntil == null || co.waitUntil())) Step(co);
        }

        /// <summary>Advances a coroutine to its next yield and records what it waits for; as in Unity,
        /// it resumes in a later frame at the earliest, or at this frame's end.</summary>
        internal static void Step(Coroutine co)
        {
            co.waitUntil = null;
            co.endOfFrame = false;
            co.frame = Time.frameCount;
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: float at = Time.time + w.seconds; co.waitUntil = () => Time.time >= at - 1e-4f; return;
                    case WaitForEndOfFrame _: co.endOfFrame = true; return;
                    case Coroutine other: co.waitUntil = () => other.done || other.stack.Count == 0; return;
                    case AsyncOperation op: co.waitUntil = () => op.isDone; return;
                    case WWW www: co.waitUntil = () => www.isDone; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        /// <summary>Network answers come within the frame that waits for them, so game time does not outrun them.</summary>
        static void WaitForDownloads()
        {
            foreach (var w in pending.ToArray()) w.Wait();
            pending.Clear();
        }

        internal static void Load(AsyncOperation op) => loads.Add(op);

        internal static void LoadNow(AsyncOperation op)
        {
            loads.Remove(op);
            var scene = scenes.FirstOrDefault(s => s.name == op.scene);
            if (scene.build == null) { Debug.LogError("Scene '" + op.scene + "' couldn't be loaded"); return; }
            foreach (var go in roots.ToArray())
                if (!go.dontDestroy) go.DestroyTree();
            activeScene = op.scene;
            scene.build();
            SceneManager.RaiseLoaded(op.scene);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        int frames;
        public bool allowSceneActivation = true;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : frames > 0 ? 0.9f : 0f;

        internal void Tick()
        {
            if (++frames < 2 || !allowSceneActivation) return;
            Player.LoadNow(this);
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        /// <summary>
        /// The name is internal, so app code cannot read it, unlike Unity's Scene, which exposes a
        /// public name.
        /// </summary>
        internal string name;
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName).Tick();
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // An operation is made for any name. For a name no build registered, the load logs an
            // error and the operation still ends as done. Unity's LoadSceneAsync instead logs an
            // error and returns null for a scene it can't load.
            var op = new AsyncOperation { scene = sceneName };
            Player.Load(op);
            return op;
        }
        internal static void Clear() => sceneLoaded = null;
        /// <summary>
        /// Every load is reported as LoadSceneMode.Single, since this stub has no additive loading.
        /// </summary>
        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
    }
}

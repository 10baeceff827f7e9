// Stand-in for the Unity engine's player loop and scene loading (UnityEngine.SceneManagement), plus
// EngineHost, the host-facing entry point that builds scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
        public static void LoadScene(string sceneName)
        {
            if (EngineHost.scenes.ContainsKey(sceneName)) EngineHost.pendingScene = sceneName;
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }
}

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Action> posts = new List<Action>();
        internal static string activeScene = "", pendingScene;
        static int building;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void Post(Action a) { lock (posts) posts.Add(a); }
        public static void SetMouse(Vector3 worldPos, bool button0Down) { Input.pos = worldPos; Input.next = button0Down; }
        public static void AddAnimationEvent(Animator animator, string method, float time) => animator.events.Add(new KeyValuePair<string, float>(method, time));
        public static IEnumerable<GameObject> AllObjects() => objects.ToArray();

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            lock (posts) posts.Clear();
            activeScene = ""; pendingScene = null;
            Time.time = 0; Time.frameCount = 0;
            Input.pos = Vector3.zero; Input.next = Input.held = Input.down = Input.up = false;
            AudioListener.volume = 1;
            Application.dataPath = null;
            PlayerPrefs.prefs = null;
        }

        public static void Frame()
        {
            Action[] todo;
            lock (posts) { todo = posts.ToArray(); posts.Clear(); }
            foreach (var a in todo) Try(a);

            Time.frameCount++;
            // Time advances by exactly one fixed 1/60 s step per frame here.
            Time.time += Time.deltaTime;
            Input.down = Input.next && !Input.held;
            Input.up = !Input.next && Input.held;
            Input.held = Input.next;

            var bs = behaviours.ToArray();
            foreach (var b in bs)
                if (b is MonoBehaviour mb && Runs(mb) && !mb.started) { mb.started = true; Call(mb, Start); }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame to keep pace with its fixed timestep.
            foreach (var b in bs) if (b is MonoBehaviour mb && Runs(mb) && mb.started) Call(mb, FixedUpdate);
            foreach (var b in bs) if (b is MonoBehaviour mb && Runs(mb) && mb.started) Call(mb, Update);

            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time + 1e-4f) continue;
                invokes.Remove(inv);
                if (Object.Dead(inv.owner)) continue;
                var m = FindMethod(inv.owner.GetType(), inv.method);
                if (m != null) Call(inv.owner, m, null);
                else Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }

            foreach (var co in coroutines.ToArray())
                if (Object.Dead(co.owner)) co.done = true;
                else if (!co.done && !co.endOfFrame && co.lastFrame != Time.frameCount && Time.time + 1e-4f >= co.resumeAt && (co.waitFor == null || co.waitFor.done))
                    Advance(co);

            foreach (var b in bs) if (b is MonoBehaviour mb && Runs(mb) && mb.started) Call(mb, LateUpdate);
            foreach (var co in coroutines.ToArray()) if (!co.done && co.endOfFrame) Advance(co);
            coroutines.RemoveAll(c => c.done);

            foreach (var b in behaviours.ToArray()) if (b is Animator an && an.isActiveAndEnabled) an.Tick(Time.deltaTime);

            foreach (var d in destroyQueue.ToArray())
                if (d.due <= Time.time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.obj); }

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (var go in objects.ToArray()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
                activeScene = name;
                // While the scene builder runs, Activate skips Awake, so objects do not wake while
                // the scene is still half built.
                building++;
                Try(scenes[name]);
                building--;
                // After the build finishes, each behaviour that is not yet awake and whose object
                // is active gets Awake and then OnEnable.
                foreach (var b in behaviours.ToArray()) if (b is MonoBehaviour mb && !mb.awoken && mb.go.activeInHierarchy) Activate(mb);
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.isEnabled && mb.awoken && mb.go.activeInHierarchy;

        internal static void Activate(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) { b.Activated(); return; }
            if (!mb.awoken)
            {
                if (building > 0) return;
                mb.awoken = true;
                Call(mb, Awake);
            }
            if (mb.isEnabled && !mb.destroyed) Call(mb, OnEnable);
        }

        internal static void Deactivate(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            foreach (var co in coroutines) if (co.owner == mb) co.done = true;
            if (mb.awoken && mb.isEnabled) Call(mb, OnDisable);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) Kill(c, active);
                go.transform.parentT?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                Kill(c, c.go.activeInHierarchy);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active) Deactivate(mb);
                Call(mb, OnDestroy);
            }
            c.destroyed = true;
            if (c is Behaviour b) behaviours.Remove(b);
        }

        // Steps a coroutine up to its next yield.
        internal static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.resumeAt = 0; co.waitFor = null; co.endOfFrame = false;
            while (true)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { LogException(x); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                switch (e.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case Coroutine c: co.waitFor = c; return;
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.endOfFrame = true; return;
                    default: return;
                }
            }
        }

        internal const int Awake = 0, Start = 1, Update = 2, FixedUpdate = 3, LateUpdate = 4, OnEnable = 5, OnDisable = 6, OnDestroy = 7;
        static readonly string[] messages = { "Awake", "Start", "Update", "FixedUpdate", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        internal static void Call(MonoBehaviour mb, int message)
        {
            if (!methodCache.TryGetValue(mb.GetType(), out var ms))
                methodCache[mb.GetType()] = ms = Array.ConvertAll(messages, n => FindMethod(mb.GetType(), n, true));
            if (ms[message] != null) Call(mb, ms[message], null);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException x) { LogException(x.InnerException); }
        }

        // The most derived instance method of that name, any visibility (without parameters for engine messages).
        internal static MethodInfo FindMethod(Type type, string name, bool noArgs = false)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= (noArgs ? 0 : 1)) return m;
            return null;
        }

        static void Try(Action a)
        {
            try { a(); }
            catch (Exception x) { LogException(x); }
        }

        internal static void LogException(Exception x) => Console.Error.WriteLine("exception: " + x);
    }
}

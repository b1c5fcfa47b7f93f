// Stands in for the engine's player loop (frames, fixed steps, messages found by name, coroutines,
// invokes, end-of-frame destroys and scene loads) and for Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow;
        internal static float delta;
        internal static bool inFixed;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)now; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static int frameCount { get; internal set; }

        internal static void Defaults()
        {
            now = unscaledNow = 0;
            delta = unscaledDeltaTime = 0f;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    internal static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long in unscaled time. Unity measures each frame's real
        /// duration instead.
        /// </summary>
        internal const float FrameTime = 0.02f;
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool building;
        internal static string scene = "", nextScene;
        static double fixedLeft;

        internal sealed class Invocation { internal MonoBehaviour owner; internal string name; internal double due; internal float rate; }

        internal const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, OnDisable = 5, OnDestroy = 6, TriggerEnter = 7, TriggerExit = 8;
        /// <summary>
        /// No LateUpdate, OnTriggerStay or collision messages are sent by this loop, though Unity
        /// sends them.
        /// </summary>
        static readonly string[] messages = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "OnDisable", "OnDestroy", "OnTriggerEnter", "OnTriggerExit" };
        static readonly Dictionary<Type, MethodInfo[]> found = new Dictionary<Type, MethodInfo[]>();

        // The most derived method of that name, public or not.
        internal static MethodInfo Method(Type type, string name, int maxParams)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= maxParams) return m;
            return null;
        }

        internal static void Send(MonoBehaviour b, int message, object arg = null)
        {
            Type t = b.GetType();
            if (!found.TryGetValue(t, out MethodInfo[] ms))
                found[t] = ms = Array.ConvertAll(messages, n => Method(t, n, n.StartsWith("OnTrigger") ? 1 : 0));
            if (ms[message] != null) Call(b, ms[message], arg);
        }

        // An exception is logged as an error and the frame goes on.
        internal static void Call(MonoBehaviour b, MethodInfo m, object arg)
        {
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) StartRoutine(b, e);
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        internal static void Log(Exception e)
        {
            string at = (e.StackTrace ?? "").Trim().Split('\n')[0].Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " " + at : ""));
        }

        internal static List<GameObject> Tree(GameObject g)
        {
            var r = new List<GameObject>();
            Collect(g._t, r);
            return r;
        }

        static void Collect(Transform t, List<GameObject> r)
        {
            r.Add(t._go);
            foreach (Transform c in t._children) Collect(c, r);
        }

        // Live components of type T in hierarchy order: active, not destroyed, not prefabs.
        internal static List<T> Live<T>()
        {
            var r = new List<T>();
            foreach (GameObject root in all.ToArray())
                if (root._t._parent is null)
                    foreach (GameObject g in Tree(root))
                        if (g.Live) foreach (Component c in g.comps) if (c is T t) r.Add(t);
            return r;
        }

        // Runs a change to activity or parenting, then wakes or puts to sleep what it switched.
        internal static void Activity(GameObject g, Action change)
        {
            List<GameObject> tree = Tree(g);
            bool[] was = tree.ConvertAll(x => x.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != was[i])
                    foreach (Component c in tree[i].comps.ToArray())
                        if (c is MonoBehaviour m) { if (was[i]) m.Sleep(true); else m.TryWake(); }
        }

        internal static void Wake(List<GameObject> objects)
        {
            foreach (GameObject g in objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.comps.ToArray()) (c as MonoBehaviour)?.TryWake();
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.delta = FrameTime * Time.timeScale;
            Time.now += Time.delta;
            Time.unscaledNow += FrameTime;
            Broadcast(Start);
            fixedLeft += Time.delta;
            Time.inFixed = true;
            while (Time.fixedDeltaTime > 0f && fixedLeft >= Time.fixedDeltaTime - 1e-6)
            {
                fixedLeft -= Time.fixedDeltaTime;
                Broadcast(FixedUpdate);
                Physics.Triggers();
            }
            Time.inFixed = false;
            Broadcast(Update);
            RunRoutines(false);
            RunInvokes();
            RunRoutines(true);
            Object[] dead = doomed.ToArray();
            doomed.Clear();
            foreach (Object o in dead) DestroyNow(o);
            if (nextScene != null)
            {
                string n = nextScene;
                nextScene = null;
                Load(n);
            }
        }

        // Start runs once before a script's first update; Broadcast(Start) runs only the pending Starts.
        static void Broadcast(int message)
        {
            for (int i = 0, n = all.Count; i < n; i++)
            {
                List<Component> cs = all[i].comps;
                for (int j = 0, k = cs.Count; j < k && j < cs.Count; j++)
                    if (cs[j] is MonoBehaviour m && m.on)
                    {
                        if (!m.started)
                        {
                            m.started = true;
                            Send(m, Start);
                        }
                        if (message != Start && m.on) Send(m, message);
                    }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine)
        {
            if (!b._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b };
            c.stack.Push(routine);
            routines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour b)
        {
            foreach (Coroutine c in routines) if (ReferenceEquals(c.owner, b)) c.done = true;
            routines.RemoveAll(c => c.done);
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator runs nested.
        static void Resume(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Log(e); more = false; c.stack.Clear(); }
                if (c.done) break;
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner)
                {
                    c.stack.Push(inner);
                    continue;
                }
                c.frame = Time.frameCount;
                // Any other yielded value, such as null or WaitForFixedUpdate, resumes at the next
                // frame's update pass here. In Unity, WaitForFixedUpdate resumes after the next
                // fixed step.
                c.endOfFrame = y is WaitForEndOfFrame;
                c.until = y is WaitForSeconds w ? Time.now + w.seconds : 0;
                c.wait = y as Coroutine;
                return;
            }
            routines.Remove(c);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c.frame >= Time.frameCount || Time.now + 1e-6 < c.until || c.wait != null && !c.wait.done)) continue;
                c.endOfFrame = false;
                Resume(c);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.destroyed) invokes.Remove(i);
                if (!invokes.Contains(i) || Time.now + 1e-6 < i.due) continue;
                if (i.rate > 0f) i.due += i.rate;
                else invokes.Remove(i);
                MethodInfo m = Method(i.owner.GetType(), i.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
                else Call(i.owner, m, null);
            }
        }

        // OnDisable, then OnDestroy for scripts that woke; a GameObject takes its children with it.
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                List<GameObject> tree = Tree(g);
                foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) (c as MonoBehaviour)?.Sleep(true);
                foreach (GameObject x in tree) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour m && m.awoken) Send(m, OnDestroy);
                g._t._parent?._children.Remove(g._t);
                foreach (GameObject x in tree)
                {
                    x.destroyed = true;
                    foreach (Component c in x.comps) Gone(c);
                }
                all.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    m.Sleep(true);
                    if (m.awoken) Send(m, OnDestroy);
                }
                c._go.comps.Remove(c);
                Gone(c);
            }
            else o.destroyed = true;
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is Collider k) colliders.Remove(k);
        }

        // Every root that is neither kept nor a prefab goes; the scene's builder runs, then what it built wakes.
        internal static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject g in all.ToArray())
                if (!g.destroyed && g._t._parent is null && !g.keep && !g.prefab) DestroyNow(g);
            scene = name;
            int first = all.Count;
            building = true;
            try { build(); }
            catch (Exception e) { Log(e); }
            finally { building = false; }
            for (int i = first; i < all.Count; i++) foreach (Component c in all[i].comps) Object.FillNulls(c);
            Wake(new List<GameObject>(all));
        }

        internal static void Clear()
        {
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.comps) c.destroyed = true;
            }
            all.Clear();
            colliders.Clear();
            scenes.Clear();
            doomed.Clear();
            routines.Clear();
            invokes.Clear();
            building = false;
            scene = "";
            nextScene = null;
            fixedLeft = 0;
            Time.Defaults();
            Input.Defaults();
            Screen.SetResolution(1280, 720, false);
            EventSystems.EventSystem.current = null;
            Physics.Clear();
            LayerMask.Defaults();
            PlayerPrefs.Forget();
            QualitySettings.ResetForHost();
            GoogleMobileAds.Api.AdConsole.Clear();
        }
    }
}

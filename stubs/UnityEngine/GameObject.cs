// Stands in for the engine's GameObject, Component, Behaviour and MonoBehaviour (their messages are run
// by the player loop in PlayerLoop.cs) and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal Transform _t;
        [NonSerialized] internal bool _active = true, prefab, keep;
        public int layer;
        /// <summary>
        /// Any string can be stored as a tag here, whereas Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object", params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            _name = name;
            Engine.all.Add(this);
            if (withTransform) Attach(new Transform());
        }

        public Transform transform { get { return _t; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (_t._parent is null || _t._parent._go.activeInHierarchy); } }
        internal bool IsPrefab { get { for (Transform t = _t; t is object; t = t._parent) if (t._go.prefab) return true; return false; } }
        internal bool Live { get { return !destroyed && activeInHierarchy && !IsPrefab; } }

        public void SetActive(bool value)
        {
            if (value != _active) Engine.Activity(this, () => _active = value);
        }

        internal void Attach(Component c)
        {
            c._go = this;
            comps.Add(c);
            if (c is Transform t) _t = t;
            if (c is Collider k) Engine.colliders.Add(k);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return _t as RectTransform ?? ToRect();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in r.types) if (GetComponent(need) == null) AddComponent(need);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            (c as MonoBehaviour)?.TryWake();
            return c;
        }

        // A RectTransform takes the place of the plain Transform, keeping pose and hierarchy.
        RectTransform ToRect()
        {
            Transform old = _t;
            var r = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, _parent = old._parent, _children = old._children, _go = this };
            foreach (Transform c in r._children) c._parent = r;
            if (r._parent is object) r._parent._children[r._parent._children.IndexOf(old)] = r;
            comps[comps.IndexOf(old)] = r;
            _t = r;
            old.destroyed = true;
            return r;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        // Self first, then children depth first; active objects only unless asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            foreach (GameObject g in Engine.Tree(this))
                if (includeInactive || g.activeInHierarchy) foreach (Component c in g.comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }

        /// <summary>
        /// Components on inactive objects count here too, whereas Unity's GetComponentInParent
        /// returns only components found on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _t; t is object; t = t._parent) { T c = t._go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        /// <summary>
        /// The name is matched whole against each object's own name, so a name with slashes finds
        /// nothing here, whereas Unity reads slashes as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.all) if (g._name == name && g.Live) return g;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _go;
        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go._t; } }
        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m) { if (value) m.TryWake(); else m.Sleep(false); }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, on, started;

        // Awake once, then OnEnable, when alive on an active object (never while a scene is being built, never on a prefab).
        internal void TryWake()
        {
            if (Engine.building || destroyed || !_go.activeInHierarchy || _go.IsPrefab) return;
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, Engine.Awake);
                if (destroyed || !_go.activeInHierarchy) return;
            }
            if (enabled && !on)
            {
                on = true;
                Engine.Send(this, Engine.OnEnable);
            }
        }

        // Coroutines stop when the object goes inactive or is destroyed, not when the script is disabled.
        internal void Sleep(bool stopRoutines)
        {
            if (stopRoutines) Engine.StopRoutines(this);
            if (on)
            {
                on = false;
                Engine.Send(this, Engine.OnDisable);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, due = Time.now + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double until;
        internal int frame;
        internal bool endOfFrame, done;
        internal Coroutine wait;
        internal Coroutine() { }
    }
}

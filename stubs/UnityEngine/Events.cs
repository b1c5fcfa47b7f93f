// Stands in for the engine's UnityEvent / UnityAction: persistent listeners (wired as a scene file would) and runtime ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One listener saved with the scene: a method, found by name on the target, with an optional argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] protected List<Delegate> runtimeCalls;

        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            if (persistentCalls == null) persistentCalls = new List<PersistentCall>();
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void Add(Delegate d) { (runtimeCalls ??= new List<Delegate>()).Add(d); }
        // Removes the runtime listeners; the persistent ones stay.
        public void RemoveAllListeners() { runtimeCalls?.Clear(); }

        // Persistent calls first, then the runtime ones (a copy, so a listener may change the list).
        protected void InvokeAll(bool hasValue, object value)
        {
            if (persistentCalls != null)
                foreach (PersistentCall c in persistentCalls.ToArray())
                    if (c.target != null) Call(c, hasValue, value);
            if (runtimeCalls != null)
                foreach (Delegate d in runtimeCalls.ToArray())
                    RunListener(d, value);
        }

        protected abstract void RunListener(Delegate d, object value);

        static void Call(PersistentCall c, bool hasValue, object value)
        {
            // The argument (else the event's value) goes to a one-parameter method; without an
            // argument a parameterless method of that name may be called instead.
            object given = c.argument ?? (hasValue ? value : null);
            MethodInfo none = null;
            for (Type t = c.target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != c.methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && c.argument == null && none == null) none = m;
                    if (ps.Length == 1 && given != null && TryConvert(given, ps[0].ParameterType, out object arg))
                    {
                        Run(m, c.target, new[] { arg });
                        return;
                    }
                }
            }
            if (none != null) { Run(none, c.target, null); return; }
            Debug.LogError("UnityEvent: " + c.target.GetType().Name + " has no method " + c.methodName + " for this call");
        }

        static bool TryConvert(object v, Type type, out object result)
        {
            result = v;
            if (type.IsInstanceOfType(v)) return true;
            try
            {
                if (type.IsEnum && v is IConvertible) { result = Enum.ToObject(type, Convert.ToInt64(v)); return true; }
                if (type.IsPrimitive && v is IConvertible) { result = Convert.ChangeType(v, type); return true; }
            }
            catch (Exception) { }
            return false;
        }

        static void Run(MethodInfo m, object target, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokeAll(false, null); }
        protected override void RunListener(Delegate d, object value) { ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { InvokeAll(true, arg0); }
        protected override void RunListener(Delegate d, object value) { ((UnityAction<T0>)d)((T0)value); }
    }
}

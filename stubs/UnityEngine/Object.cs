// Stands in for the engine's base object (names, destroyed-is-null, Instantiate's deep copy, Destroy),
// ScriptableObject and the SerializeField / RequireComponent attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
    }

    public class Object
    {
        [NonSerialized] internal string _name = "";
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// The type's name appears here without its namespace, while Unity gives the full name, as
        /// in "Main Camera (UnityEngine.Camera)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { if (obj != null && !Engine.doomed.Contains(obj)) Engine.doomed.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g is object) g.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { List<T> found = Engine.Live<T>(); return found.Count > 0 ? found[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Live<T>().ToArray(); }

        // Copies the whole hierarchy; references inside it are pointed at the copies.
        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)original.MemberwiseClone();
                // An object outside any hierarchy, such as a ScriptableObject, is copied shallowly
                // here. Its arrays, lists and class-typed fields stay shared with the original.
                // Unity instead gives the copy its own serialized field values.
                copy._name += "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var parts = new List<Component>();
            GameObject root = CloneTree(src._t, null, map, parts);
            foreach (Component c in parts) CopyFields(c, map[c], map);
            root._name = src._name + "(Clone)";
            root._t.lp = position ?? src._t.position;
            root._t.lr = position.HasValue ? rotation : src._t.rotation;
            // While a scene is being built, the copy's Awake and OnEnable wait until the scene's
            // builder finishes. Unity runs them before Instantiate returns.
            if (!Engine.building) Engine.Wake(Engine.Tree(root));
            return map[original];
        }

        static GameObject CloneTree(Transform t, Transform parent, Dictionary<Object, Object> map, List<Component> parts)
        {
            GameObject g = t._go, n = new GameObject(g._name, false);
            n.layer = g.layer;
            n.tag = g.tag;
            n._active = g._active;
            map[g] = n;
            foreach (Component c in g.comps)
            {
                Component k = (Component)Activator.CreateInstance(c.GetType(), true);
                n.Attach(k);
                map[c] = k;
                parts.Add(c);
            }
            n._t._parent = parent;
            parent?._children.Add(n._t);
            foreach (Transform child in t._children) CloneTree(child, n._t, map, parts);
            return n;
        }

        static readonly object Skip = new object();
        static readonly Assembly Own = typeof(Object).Assembly;
        static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

        // The engine's own types keep all their state; scripts keep public and [SerializeField] fields.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f))
                    {
                        object v = f.GetValue(from);
                        v = v == null && t.Assembly != Own ? Blank(f.FieldType) : Copy(v, map);
                        if (v != Skip) f.SetValue(to, v);
                    }
        }

        // A script built into a scene is as if loaded from a scene file: see Blank.
        internal static void FillNulls(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != Own; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && f.GetValue(c) == null) f.SetValue(c, Blank(f.FieldType));
        }

        // As after the engine's deserialization, a script's string, array, list or serializable class is never null.
        static object Blank(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return typeof(Object).IsAssignableFrom(t) || t == typeof(object) ? null : New(t);
        }

        static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
        }

        static bool Serialized(FieldInfo f)
        {
            Type t = f.FieldType;
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)) return false;
            return f.DeclaringType.Assembly == Own || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Storable(t);
        }

        static bool Storable(Type t)
        {
            if (t.IsArray) return Storable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Assembly == Own
                || !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (v is string || Plain(t)) return v;
            if (v is Delegate || v is IDictionary) return Skip;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Copy(a.GetValue(i), map);
                    if (e == Skip) return Skip;
                    r.SetValue(e, i);
                }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    object e = Copy(x, map);
                    if (e == Skip) return Skip;
                    r.Add(e);
                }
                return r;
            }
            if (!t.IsValueType && t.Assembly != Own && !Storable(t)) return Skip;
            object n = New(t);
            CopyFields(v, n, map);
            return n;
        }

        // A value type holding no references is copied as it is.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (!plain.TryGetValue(t, out bool p))
            {
                p = true;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) p &= Plain(f.FieldType);
                plain[t] = p;
            }
            return p;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance here, while Unity's CreateInstance
        /// calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }
}

// Stand-in for the Unity engine: UnityEngine.Object (null semantics of destroyed objects,
// Destroy, Instantiate as a deep copy, FindObjectsOfType) and UnityException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static long nextId;
        [NonSerialized] internal readonly long id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool alive(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object x, Object y) => alive(x) ? ReferenceEquals(x, y) : !alive(y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => alive(o);

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
        public override int GetHashCode() => id.GetHashCode();
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject || obj is Component) {
                EngineLoop.pendingDestroy.Add(obj);
            }
            else if ((object)obj != null) {
                // Any other object counts as destroyed at once in this stub, whereas Unity delays
                // all destruction until after the current Update loop.
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            EngineLoop.moveToScene(go.transform.root.gameObject, EngineLoop.dontDestroyOnLoad);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineLoop.sceneObjects()) {
                if (go.activeInHierarchy) {
                    // Only components are searched here, so asking for GameObject yields an empty
                    // array, while Unity returns the active GameObjects themselves.
                    found.AddRange(go.components.Where(type.IsInstanceOfType));
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            Array.Copy(found.ToArray(), result, found.Count);
            return (Object[])result;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();

        public static Object Instantiate(Object original) => Instantiate<Object>(original);

        /// <summary>Deep copy of a GameObject (or a component's GameObject) into the current scene:
        /// children, components, fields copied as Unity's serializer would, references inside the
        /// copied hierarchy remapped; then Awake on the active copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Anything other than a GameObject or a component fails this cast here; Unity's
            // Instantiate also clones other objects such as ScriptableObjects.
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = copyTree(source, null, map);
            foreach (var pair in map.ToList()) {
                if (pair.Key is Component) {
                    copyFields(pair.Key, pair.Value, map, 0);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            foreach (var pair in map) {
                if (pair.Value is MonoBehaviour mb) {
                    EngineLoop.componentAdded(mb);
                }
            }
            return (T)map[original];
        }

        static GameObject copyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeFlag = source.activeFlag };
            map[source] = go;
            if (source.transform is RectTransform) {
                go.replaceTransform(new RectTransform());
            }
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1)) {
                map[c] = go.attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            if (parent != null) {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Transform child in source.transform.children) {
                copyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void copyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Non-public fields of game types are skipped even when marked SerializeField,
                    // which Unity's serializer does copy.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(engine || f.IsPublic && serializable(f.FieldType))) {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (value == null && !engine && isCustomClass(f.FieldType)) {
                        value = newInstance(f.FieldType);
                    }
                    f.SetValue(to, copyValue(value, map, depth));
                }
            }
        }

        static object copyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value) {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) {
                        arr.SetValue(copyValue(a.GetValue(i), map, depth), i);
                    }
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) {
                        newList.Add(copyValue(item, map, depth));
                    }
                    return newList;
            }
            if (!isCustomClass(value.GetType()) || depth >= 10) {
                return value;
            }
            object copy = newInstance(value.GetType());
            copyFields(value, copy, map, depth + 1);
            return copy;
        }

        static bool isCustomClass(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        /// <summary>The field types Unity's serializer keeps; other fields keep the new instance's value.</summary>
        static bool serializable(Type t)
        {
            if (t.IsArray) {
                return t.GetArrayRank() == 1 && serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                return serializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") || isCustomClass(t);
        }

        static object newInstance(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}

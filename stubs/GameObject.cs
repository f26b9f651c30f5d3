// Stand-in for the Unity engine: GameObject (components, activation, Find, tags) plus the
// stand-in's CreatePrefab for asset objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal EngineLoop.LoadedScene scene;
        internal bool activeFlag = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, EngineLoop.currentScene) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) {
                AddComponent(t);
            }
        }

        GameObject(string name, EngineLoop.LoadedScene scene)
        {
            this.name = name;
            attach(new Transform());
            EngineLoop.moveToScene(this, scene);
        }

        /// <summary>Stand-in extra: an asset object, outside every scene (a prefab).</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, (EngineLoop.LoadedScene)null);

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any string is accepted as a tag here, and FindGameObjectsWithTag gives an empty array
        /// for a tag nobody uses, unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Awake on first activation; OnDisable and stopped coroutines on deactivation.</summary>
        public void SetActive(bool value)
        {
            if (activeFlag == value) {
                return;
            }
            if (!value) {
                EngineLoop.disableTree(this);
            }
            activeFlag = value;
            // Activation only wakes behaviours not yet awoken and sends no OnEnable, unlike Unity,
            // which calls OnEnable on each enabled behaviour as its object becomes active.
            if (value) {
                foreach (GameObject go in transform.subtree().Select(t => t.gameObject).ToList()) {
                    go.components.OfType<MonoBehaviour>().ToList().ForEach(EngineLoop.awake);
                }
            }
        }

        internal Component attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal void replaceTransform(Transform t)
        {
            Transform old = transform;
            t.gameObject = this;
            t.localPosition = old.localPosition;
            t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            t.children.AddRange(old.children);
            t.children.ForEach(c => c.parentTransform = t);
            if (old.parentTransform != null) {
                var siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = t;
            }
            components[0] = t;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true)) {
                if (GetComponent(req.m_Type0) == null) {
                    AddComponent(req.m_Type0);
                }
            }
            if (componentType == typeof(RectTransform)) {
                if (!(transform is RectTransform)) {
                    replaceTransform(new RectTransform());
                }
                return transform;
            }
            var c = attach((Component)Activator.CreateInstance(componentType, true));
            if (c is MonoBehaviour mb) {
                EngineLoop.componentAdded(mb);
            }
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Children switched off themselves are skipped; the parents' state doesn't count, as the game's hidden panels need.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.subtree(includeInactive)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        /// <summary>First active object of that name, searching the loaded scenes in load order.</summary>
        public static GameObject Find(string name) =>
            EngineLoop.sceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            EngineLoop.sceneObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }
}

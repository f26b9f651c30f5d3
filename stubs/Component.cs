// Stand-in for the Unity engine: Component, Behaviour and the plain components (renderers,
// TextMesh, CharacterController, Camera), Sprite and TextAsset.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        /// <summary>Disabling an awake, active behaviour calls its OnDisable.</summary>
        public bool enabled
        {
            get => enabledFlag;
            // Only disabling sends a message: setting enabled to true never calls OnEnable, unlike
            // Unity.
            set {
                if (!value && enabledFlag && this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) {
                    EngineLoop.send(mb, "OnDisable");
                }
                enabledFlag = value;
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        /// <summary>Every sprite is one world unit square in the stand-in.</summary>
        public Bounds bounds => new Bounds(transform.position, new Vector3(1, 1, 0));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class CharacterController : Collider { }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;

        /// <summary>The first active camera tagged "MainCamera" or named "Main Camera".</summary>
        public static Camera main =>
            EngineLoop.sceneObjects().Where(go => (go.tag == "MainCamera" || go.name == "Main Camera") && go.activeInHierarchy)
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}

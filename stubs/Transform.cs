// Stand-in for the Unity engine: Transform (hierarchy and positions; world position is the
// parent's world position plus the local one, no rotation or scale math) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        Vector3 local;

        /// <summary>Whether any object's position changed since the last frame began.</summary>
        internal static bool moved;

        public Vector3 localPosition
        {
            get => local;
            set {
                moved |= value != local;
                local = value;
            }
        }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public void Translate(Vector3 translation) => position += translation;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>A child moves to its new parent's scene (or into its asset).</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays) {
                position = world;
            }
            if (parent != null && parent.gameObject.scene != gameObject.scene) {
                EngineLoop.moveToScene(gameObject, parent.gameObject.scene);
            }
        }

        /// <summary>This transform and all below it, depth first in sibling order.</summary>
        internal IEnumerable<Transform> subtree(bool includeInactive = true) =>
            children.Where(c => includeInactive || c.gameObject.activeSelf).ToList()
                .SelectMany(c => c.subtree(includeInactive)).Prepend(this);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>Pivot always in the centre; anchors stretch the rect with the parent's.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; }

        public Rect rect
        {
            get {
                Vector2 parentSize = parentTransform is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 size = sizeDelta + Vector2.Scale(parentSize, anchorMax - anchorMin);
                return new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
            }
        }

        public Vector2 offsetMax
        {
            get => (Vector2)localPosition + sizeDelta / 2;
            set {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                localPosition += (Vector3)(offset / 2);
            }
        }
    }
}

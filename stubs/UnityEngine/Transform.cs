/*
 * Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the hierarchy, local
 * and world position, rotation and scale, and a RectTransform laid out from its anchors, pivot,
 * anchored position and size inside its parent's rect (a root rect is its own size).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 storedLocalPosition;
        internal Quaternion storedLocalRotation = Quaternion.identity;
        internal Vector3 storedLocalScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform is null ? this : parentTransform.root;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            if (parentTransform is null) Engine.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) { if (!gameObject.isAsset) Engine.roots.Add(gameObject); }
            else newParent.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.Sync(gameObject);
        }

        public virtual Vector3 localPosition { get => storedLocalPosition; set => storedLocalPosition = value; }
        public Quaternion localRotation { get => storedLocalRotation; set => storedLocalRotation = value; }
        public Vector3 localScale { get => storedLocalScale; set => storedLocalScale = value; }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale =>
            parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform is null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);

        RectTransform ParentRect => parentTransform as RectTransform;

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect.rect;
                return pr.min + Vector2.Scale(pr.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
            }
        }

        public Rect rect
        {
            get
            {
                var size = ParentRect is null ? sizeDelta : Vector2.Scale(ParentRect.rect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (ParentRect is null) return storedLocalPosition;
                var p = AnchorReference + anchoredPosition;
                return new Vector3(p.x, p.y, storedLocalPosition.z);
            }
            set
            {
                storedLocalPosition = value;
                if (ParentRect != null) anchoredPosition = (Vector2)value - AnchorReference;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        /// <summary>The rect's corners in world space (screen pixels under an overlay canvas).</summary>
        internal Rect WorldRect
        {
            get
            {
                var r = rect;
                Vector2 a = TransformPoint(r.min), b = TransformPoint(r.max);
                return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
            }
        }
    }
}

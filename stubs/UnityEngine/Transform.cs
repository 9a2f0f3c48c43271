// Stand-in for UnityEngine's Transform (and Space): local and world placement, parent and children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The space a rotation is given in.</summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>Position, rotation and scale relative to the parent; world values follow the parents.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        /// <summary>World position; setting it changes localPosition.</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.LocalToWorld(localPositionValue);
            set => localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        /// <summary>World rotation; setting it changes localRotation.</summary>
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// This property is internal in this stub; Unity's Transform.lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        /// <summary>The parent; setting it keeps the world position (as SetParent(value, true)).</summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A root transform gives 0 in this stub, while Unity gives its place among the scene's
        /// root objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        /// <summary>
        /// A root transform is left unchanged in this stub, while Unity moves it to the end of the
        /// scene's root objects.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves under parent (last child); worldPositionStays keeps world position, rotation and scale, else the local ones.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.destroyed)
            {
                parent = null;
            }
            if (ReferenceEquals(parent, parentTransform) || ReferenceEquals(parent, this))
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of its own child " + parent.name);
                    return;
                }
            }
            bool wasActive = owner.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScaleValue = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            bool nowActive = owner.activeInHierarchy;
            if (wasActive != nowActive)
            {
                EngineHost.HierarchyActiveChanged(owner, nowActive);
            }
        }

        /// <summary>Unparents every child, keeping its world position.</summary>
        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        /// <summary>The child of that name, or a path "a/b" of names; null when there is none.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) => Find(n);

        /// <summary>Rotates by angle degrees about axis, given in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        /// <summary>Turns the forward axis toward worldPosition, the up axis toward worldUp.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-10f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(direction, worldUp);
        }

        /// <summary>A world point in this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            Vector3 inParent = parentTransform == null ? worldPoint : parentTransform.InverseTransformPoint(worldPoint);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return Divide(unrotated, localScaleValue);
        }

        internal Vector3 LocalToWorld(Vector3 localPoint)
        {
            Vector3 inParent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, localPoint);
            return parentTransform == null ? inParent : parentTransform.LocalToWorld(inParent);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        /// <summary>Takes over another transform's values, parent and children (for a RectTransform replacing a Transform).</summary>
        internal void TakePlaceOf(Transform old)
        {
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = this;
                children.Add(child);
            }
            old.children.Clear();
            old.parentTransform = null;
        }

        /// <summary>The children in order; like Unity, it walks the live list by index.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }
    }
}

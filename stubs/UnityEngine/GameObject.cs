// Stand-in for UnityEngine's GameObject: hierarchy, components and active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A scene object: a Transform, more components, a tag and an active flag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal bool prefabRoot;
        internal bool deferred;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            SetName(name);
            transformComponent = new Transform { owner = this };
            components.Add(transformComponent);
            EngineHost.Register(this);
        }

        /// <summary>Makes the object with these components added in order.</summary>
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => transformComponent;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        /// <summary>Active itself and every parent active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string tag
        {
            get => tagValue;
            // Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set => tagValue = value;
        }

        public bool CompareTag(string tag) => tagValue == tag;

        /// <summary>Activates or deactivates; OnEnable/OnDisable (and Awake at first activation) follow down the hierarchy.</summary>
        public void SetActive(bool value)
        {
            EngineHost.SetActive(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component; on an active object its Awake and OnEnable run at once.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return transformComponent;
            }
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform();
            }
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            component.owner = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        /// <summary>Replaces the plain Transform by a RectTransform holding the same place in the hierarchy.</summary>
        private RectTransform MakeRectTransform()
        {
            if (transformComponent is RectTransform existing)
            {
                return existing;
            }
            Transform old = transformComponent;
            RectTransform rect = new RectTransform { owner = this };
            rect.TakePlaceOf(old);
            components[components.IndexOf(old)] = rect;
            transformComponent = rect;
            old.destroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        /// <summary>Depth first from this object; only objects active in the hierarchy.</summary>
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result, true);
            return result.Count > 0 ? result[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result, false);
            return result.ToArray();
        }

        private static bool Collect<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component component in go.components)
            {
                if (component is T found)
                {
                    result.Add(found);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children)
            {
                if (Collect(child.owner, includeInactive, result, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

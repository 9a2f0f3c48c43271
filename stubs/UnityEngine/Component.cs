// Stand-in for UnityEngine's Component: the link to its GameObject, transform and component look-ups.
namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;
        /// <summary>True between the OnEnable and OnDisable the engine sent (enabled and active in the hierarchy).</summary>
        internal bool enabledState;
        /// <summary>The engine messages this component's type defines (cached).</summary>
        internal EngineHost.Messages messages;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        internal override string GetName() => owner != null ? owner.name : base.GetName();

        internal override void SetName(string value)
        {
            if (owner != null)
            {
                owner.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
    }
}

// Stand-in for UnityEngine.Events' UnityEvent, UnityEvent<T0>, UnityAction and UnityAction<T0>: listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback with no arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An event calling its listeners in the order they were added.</summary>
    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> m_Calls = new List<UnityAction>();

        private List<UnityAction> Calls => m_Calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);

        /// <summary>Calls every listener (a listener added meanwhile waits for the next Invoke).</summary>
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument, calling its listeners in the order they were added.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        private List<UnityAction<T0>> Calls => m_Calls ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        /// <summary>Calls every listener with arg0.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

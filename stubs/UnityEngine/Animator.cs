// Stand-in for UnityEngine's Animator, RuntimeAnimatorController and Avatar: sends host-given state events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>An animator controller asset; only its name matters here.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>An avatar asset; only its name matters here.</summary>
    public class Avatar : Object
    {
    }

    /// <summary>
    /// Animates nothing. A state may carry events that the host gave it with AddStateEvent: after
    /// that much scaled time at the animator's speed, the method is called on the object's
    /// MonoBehaviours, as a clip's animation event would be. Playing another state drops the
    /// pending events; an inactive object's pending events are dropped; a disabled animator's wait.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>An event the host attached to a state.</summary>
        [Serializable]
        public class StateEvent
        {
            public string stateName;
            public float time;
            public string methodName;
        }

        private class Pending
        {
            public Animator animator;
            public string methodName;
            public float remaining;
        }

        private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        private static readonly List<Pending> pending = new List<Pending>();
        private static readonly Action<float> tick = Tick;

        [SerializeField] private List<StateEvent> m_StateEvents = new List<StateEvent>();

        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        [field: SerializeField] public Avatar avatar { get; set; }
        [field: SerializeField] public float speed { get; set; } = 1f;

        /// <summary>A stable hash of a state name; Play(hash) knows the name again.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                {
                    h = (h ^ c) * 16777619;
                }
                lock (hashNames)
                {
                    hashNames[h] = name;
                }
                return h;
            }
        }

        /// <summary>
        /// Host side: when stateName is played, methodName (no arguments, any access) is called
        /// on every MonoBehaviour of this object that has it, after time seconds.
        /// </summary>
        public void AddStateEvent(string stateName, float time, string methodName)
        {
            m_StateEvents ??= new List<StateEvent>();
            m_StateEvents.Add(new StateEvent { stateName = stateName, time = time, methodName = methodName });
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name;
            lock (hashNames)
            {
                hashNames.TryGetValue(stateNameHash, out name);
            }

            pending.RemoveAll(p => ReferenceEquals(p.animator, this));
            if (m_StateEvents == null || name == null)
            {
                return;
            }
            foreach (StateEvent e in m_StateEvents)
            {
                if (e.stateName == name)
                {
                    pending.Add(new Pending { animator = this, methodName = e.methodName, remaining = e.time });
                }
            }
            if (pending.Count > 0)
            {
                Hook();
            }
        }

        /// <summary>Makes sure Tick runs every frame.</summary>
        private static void Hook()
        {
            Action<float> current = EngineHost.OnFrame;
            if (current == null || Array.IndexOf(current.GetInvocationList(), tick) < 0)
            {
                EngineHost.OnFrame += tick;
            }
        }

        /// <summary>Advances the pending events by one frame of scaled time and fires those due.</summary>
        private static void Tick(float deltaTime)
        {
            if (pending.Count == 0)
            {
                return;
            }
            var due = new List<Pending>();
            foreach (Pending p in pending.ToArray())
            {
                Animator a = p.animator;
                if (a == null || !a.gameObject.activeInHierarchy)
                {
                    pending.Remove(p);
                    continue;
                }
                if (!a.enabled)
                {
                    continue;
                }
                p.remaining -= deltaTime * a.speed;
                if (p.remaining <= 0f)
                {
                    pending.Remove(p);
                    due.Add(p);
                }
            }
            foreach (Pending p in due)
            {
                if (p.animator != null)
                {
                    Send(p.animator.gameObject, p.methodName);
                }
            }
        }

        private static void Send(GameObject target, string methodName)
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                for (Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(behaviour, null);
                        }
                        catch (TargetInvocationException ex) when (ex.InnerException != null)
                        {
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                        break;
                    }
                }
            }
        }
    }
}

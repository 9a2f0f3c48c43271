// Stand-in for Unity's player loop: scene loads, prefabs, the frame loop, lifecycle messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the start (and tests) call to run the engine: load scenes, mark prefabs, step frames, send input and quit.</summary>
    public static class EngineHost
    {
        /// <summary>Called once a frame after Update with the scaled delta time (for the animator's timers).</summary>
        internal static Action<float> OnFrame;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> frameComponents = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<GameObject> deferredObjects = new List<GameObject>();
        private static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        private static int deferDepth;
        private static int frame;
        private static bool inFrame;
        private static bool inEndOfFrame;
        private static double fixedTime;
        private static Action pendingLoad;

        public static bool HasQuit { get; private set; }

        /// <summary>
        /// Runs build as a scene load does: Awake/OnEnable of every object made inside wait until build
        /// returns, then run object by object in creation order (Awake then OnEnable per component),
        /// skipping prefabs and inactive objects. Start runs before their first Update.
        /// </summary>
        public static void Load(Action build)
        {
            BeginDefer();
            try
            {
                build();
            }
            finally
            {
                EndDefer();
            }
        }

        /// <summary>Marks a GameObject hierarchy as a prefab: never awoken, updated or found; Instantiate makes live copies.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefabRoot = true;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject member in tree)
            {
                foreach (Component component in member.components)
                {
                    component.enabledState = false;
                }
            }
            StopCoroutinesOf(new HashSet<GameObject>(tree));
            return go;
        }

        /// <summary>
        /// One frame of dt unscaled seconds: Time advances, then Start of new components, FixedUpdate
        /// (per fixed step of scaled time), Update, coroutines, LateUpdate, end-of-frame coroutines,
        /// deferred Destroy and a pending scene load.
        /// </summary>
        public static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                frame++;
                Time.Advance(dt);
                Input.BeginFrame();

                Component[] snapshot = frameComponents.ToArray();
                foreach (Component component in snapshot)
                {
                    if (!component.destroyed && component.enabledState && !component.started)
                    {
                        component.started = true;
                        Messages m = MessagesOf(component);
                        if (m.Start != null)
                        {
                            object result = Call(m.Start, component, null);
                            if (result is IEnumerator routine && component is MonoBehaviour behaviour && !behaviour.destroyed)
                            {
                                StartCoroutine(behaviour, routine);
                            }
                        }
                    }
                }

                fixedTime += Time.deltaTime;
                while (fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
                {
                    fixedTime -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    try
                    {
                        RunPhase(m => m.FixedUpdate);
                    }
                    finally
                    {
                        Time.inFixedStep = false;
                    }
                }

                RunPhase(m => m.Update);
                if (OnFrame != null)
                {
                    try
                    {
                        OnFrame(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
                RunCoroutines(false);
                RunPhase(m => m.LateUpdate);
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                // Objects handed to ScheduleDestroy are only destroyed here, after the
                // end-of-frame coroutines have run, so those coroutines still see such objects as
                // present. Unity carries out a deferred Destroy right after the current Update
                // loop and before rendering, so by the time a WaitForEndOfFrame coroutine resumes,
                // those objects are already gone.
                RunPendingDestroys();
                Input.EndFrame();
                objects.RemoveAll(go => go.destroyed);
                frameComponents.RemoveAll(c => c.destroyed);
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
            if (pendingLoad != null)
            {
                Action load = pendingLoad;
                pendingLoad = null;
                load();
            }
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void KeyDown(KeyCode key)
        {
            Input.pending.Add(key);
        }

        /// <summary>OnApplicationQuit to every live component, PlayerPrefs.Save(), then HasQuit = true.</summary>
        public static void Quit()
        {
            if (HasQuit)
            {
                return;
            }
            Send(m => m.OnApplicationQuit, null);
            PlayerPrefs.Save();
            // Quit only sends OnApplicationQuit, saves PlayerPrefs and sets the flag. Unity goes
            // on to disable and destroy every object as it shuts down, sending OnDisable and then
            // OnDestroy, but no component gets those calls here. Frame also never checks HasQuit,
            // so frames still run if they are called after Quit.
            HasQuit = true;
        }

        /// <summary>
        /// For tests: destroys every object (no callbacks), clears coroutines, pending loads, input and
        /// HasQuit, resets Time and reloads PlayerPrefs from disk.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
            }
            objects.Clear();
            frameComponents.Clear();
            foreach (Coroutine routine in coroutines)
            {
                routine.done = true;
            }
            coroutines.Clear();
            pendingDestroys.Clear();
            deferredObjects.Clear();
            deferDepth = 0;
            frame = 0;
            inFrame = false;
            inEndOfFrame = false;
            fixedTime = 0;
            pendingLoad = null;
            HasQuit = false;
            Input.Reset();
            Time.Reset();
            PlayerPrefs.Reload();
        }

        internal static void RequestSceneLoad(Action build)
        {
            Action load = () =>
            {
                UnloadScene();
                Load(build);
            };
            if (inFrame)
            {
                pendingLoad = load;
            }
            else
            {
                load();
            }
        }

        /// <summary>Destroys every scene object (OnDisable, OnDestroy); prefabs stay, as assets do.</summary>
        private static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                // No root survives here unless it is a prefab. Unity keeps objects passed to
                // DontDestroyOnLoad across a single-mode scene load, but nothing here checks for
                // such a mark.
                if (!go.destroyed && go.transform.parentTransform == null && !go.prefabRoot)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            frameComponents.RemoveAll(c => c.destroyed);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (deferDepth > 0)
            {
                go.deferred = true;
                deferredObjects.Add(go);
            }
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        /// <summary>Ends a deferral; the outermost end wakes the objects made meanwhile.</summary>
        internal static void EndDefer()
        {
            deferDepth--;
            if (deferDepth > 0)
            {
                return;
            }
            deferDepth = 0;
            GameObject[] list = deferredObjects.ToArray();
            deferredObjects.Clear();
            foreach (GameObject go in list)
            {
                go.deferred = false;
            }
            foreach (GameObject go in list)
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.components.ToArray())
                {
                    if (!component.destroyed && go.activeInHierarchy)
                    {
                        Wake(component);
                    }
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (MessagesOf(component).InFrame)
            {
                frameComponents.Add(component);
            }
            GameObject go = component.owner;
            if (deferDepth > 0)
            {
                if (!go.deferred)
                {
                    go.deferred = true;
                    deferredObjects.Add(go);
                }
                return;
            }
            if (IsLive(go) && go.activeInHierarchy)
            {
                Wake(component);
            }
        }

        internal static void AssetCreated(ScriptableObject asset)
        {
            Messages m = MessagesOf(asset.GetType());
            if (m.Awake != null)
            {
                Call(m.Awake, asset, null);
            }
            if (m.OnEnable != null && !asset.destroyed)
            {
                Call(m.OnEnable, asset, null);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.activeSelfValue == value)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            go.activeSelfValue = value;
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
            {
                HierarchyActiveChanged(go, nowActive);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                Activate(go);
            }
            else
            {
                HashSet<GameObject> stopped = new HashSet<GameObject>();
                Deactivate(go, stopped, true);
                StopCoroutinesOf(stopped);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            GameObject go = behaviour.owner;
            if (go == null || !IsLive(go))
            {
                return;
            }
            if (behaviour.enabled)
            {
                if (go.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
            else
            {
                Sleep(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null)
            {
                return;
            }
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
            }
            else
            {
                Messages m = MessagesOf(obj.GetType());
                if (obj is ScriptableObject && m.OnDestroy != null)
                {
                    Call(m.OnDestroy, obj, null);
                }
                obj.destroyed = true;
            }
        }

        /// <summary>Live, active components (or GameObjects) of the type; prefabs are skipped.</summary>
        internal static Object[] FindObjects(Type type, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            bool wantObjects = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject go in objects)
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                if (wantObjects)
                {
                    found.Add(go);
                    if (firstOnly)
                    {
                        break;
                    }
                }
                if (type == typeof(GameObject))
                {
                    continue;
                }
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                        if (firstOnly)
                        {
                            return found.ToArray();
                        }
                    }
                }
            }
            return found.ToArray();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || owner.owner == null || !owner.owner.activeInHierarchy || IsPrefab(owner.owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner)
            {
                routine.done = true;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                }
            }
        }

        private static bool IsPrefab(GameObject go)
        {
            for (Transform t = go.transformComponent; t != null; t = t.parentTransform)
            {
                if (t.owner.prefabRoot)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsLive(GameObject go) => !go.destroyed && !go.deferred && !IsPrefab(go);

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                CollectTree(child.owner, tree);
            }
        }

        /// <summary>Awake once, then OnEnable when enabled and active.</summary>
        private static void Wake(Component component)
        {
            Messages m = MessagesOf(component);
            if (!component.awoken)
            {
                component.awoken = true;
                if (m.Awake != null)
                {
                    Call(m.Awake, component, null);
                }
                if (component.destroyed)
                {
                    return;
                }
            }
            bool enabled = !(component is Behaviour behaviour) || behaviour.enabled;
            if (enabled && !component.enabledState && component.owner.activeInHierarchy)
            {
                component.enabledState = true;
                if (m.OnEnable != null)
                {
                    Call(m.OnEnable, component, null);
                }
            }
        }

        private static void Sleep(Component component)
        {
            if (!component.enabledState)
            {
                return;
            }
            component.enabledState = false;
            Messages m = MessagesOf(component);
            if (m.OnDisable != null)
            {
                Call(m.OnDisable, component, null);
            }
        }

        private static void Activate(GameObject go)
        {
            if (go.destroyed || !go.activeSelfValue)
            {
                return;
            }
            if (IsLive(go))
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                    if (!component.destroyed)
                    {
                        Wake(component);
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Activate(child.owner);
                }
            }
        }

        /// <summary>OnDisable down the hierarchy; the root may already be marked inactive, inactive children are skipped.</summary>
        private static void Deactivate(GameObject go, HashSet<GameObject> stopped, bool root)
        {
            if (go.destroyed || (!root && !go.activeSelfValue))
            {
                return;
            }
            stopped.Add(go);
            foreach (Component component in go.components.ToArray())
            {
                if (!component.destroyed)
                {
                    Sleep(component);
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                Deactivate(child.owner, stopped, false);
            }
        }

        private static void StopCoroutinesOf(HashSet<GameObject> gameObjects)
        {
            if (gameObjects.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in coroutines)
            {
                if (gameObjects.Contains(coroutine.owner.owner))
                {
                    coroutine.done = true;
                }
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            bool live = IsLive(go);
            HashSet<GameObject> stopped = new HashSet<GameObject>();
            if (live && go.activeInHierarchy)
            {
                Deactivate(go, stopped, true);
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            if (live)
            {
                foreach (GameObject member in tree)
                {
                    foreach (Component component in member.components.ToArray())
                    {
                        Messages m = MessagesOf(component);
                        if (component.awoken && !component.destroyed && m.OnDestroy != null)
                        {
                            Call(m.OnDestroy, component, null);
                        }
                    }
                }
            }
            stopped.UnionWith(tree);
            StopCoroutinesOf(stopped);
            foreach (GameObject member in tree)
            {
                member.destroyed = true;
                foreach (Component component in member.components)
                {
                    component.destroyed = true;
                }
            }
            go.transformComponent.parentTransform?.children.Remove(go.transformComponent);
            go.transformComponent.parentTransform = null;
        }

        private static void DestroyComponent(Component component)
        {
            GameObject go = component.owner;
            Sleep(component);
            Messages m = MessagesOf(component);
            if (component.awoken && IsLive(go) && m.OnDestroy != null)
            {
                Call(m.OnDestroy, component, null);
            }
            if (component is MonoBehaviour behaviour)
            {
                StopAllCoroutines(behaviour);
            }
            component.destroyed = true;
            go.components.Remove(component);
        }

        private static void RunPendingDestroys()
        {
            if (pendingDestroys.Count == 0)
            {
                return;
            }
            List<Object> due = new List<Object>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= Time.timeValue)
                {
                    due.Add(pendingDestroys[i].Key);
                    pendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        private static void RunPhase(Func<Messages, MethodInfo> pick)
        {
            foreach (Component component in frameComponents.ToArray())
            {
                if (component.started && component.enabledState && !component.destroyed)
                {
                    MethodInfo method = pick(MessagesOf(component));
                    if (method != null)
                    {
                        Call(method, component, null);
                    }
                }
            }
        }

        private static void Send(Func<Messages, MethodInfo> pick, object[] args)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!IsLive(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.components.ToArray())
                {
                    MethodInfo method = pick(MessagesOf(component));
                    if (method != null && component.awoken && !component.destroyed)
                    {
                        Call(method, component, args);
                    }
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done || !Ready(coroutine, endOfFrame))
                {
                    continue;
                }
                Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine coroutine, bool endOfFrame)
        {
            switch (coroutine.wait)
            {
                case Coroutine.Wait.EndOfFrame:
                    return endOfFrame && frame >= coroutine.resumeFrame;
                case Coroutine.Wait.NextFrame:
                    return !endOfFrame && frame >= coroutine.resumeFrame;
                case Coroutine.Wait.ScaledTime:
                    return !endOfFrame && frame >= coroutine.resumeFrame && Time.timeValue >= coroutine.resumeTime;
                default:
                    return !endOfFrame && (coroutine.waitFor == null || coroutine.waitFor.done);
            }
        }

        /// <summary>Runs the coroutine to its next wait; a yielded IEnumerator runs nested at once.</summary>
        private static void Step(Coroutine coroutine)
        {
            while (true)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    coroutine.done = true;
                    LogException(e);
                    return;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                coroutine.resumeFrame = frame + 1;
                switch (current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case WaitForSeconds seconds:
                        coroutine.wait = Coroutine.Wait.ScaledTime;
                        coroutine.resumeTime = Time.timeValue + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        coroutine.wait = Coroutine.Wait.EndOfFrame;
                        coroutine.resumeFrame = inEndOfFrame ? frame + 1 : frame;
                        return;
                    case Coroutine other:
                        coroutine.wait = Coroutine.Wait.Routine;
                        coroutine.waitFor = other;
                        return;
                    default:
                        // Any other yielded value resumes on the next frame, after Update. Unity
                        // does the same for null, but it resumes WaitForFixedUpdate after the
                        // fixed step and an AsyncOperation only once it is done. Here both of
                        // those also resume on the next frame.
                        coroutine.wait = Coroutine.Wait.NextFrame;
                        return;
                }
            }
        }

        private static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        private static void LogException(Exception e)
        {
            Debug.LogException(e);
        }

        private static Messages MessagesOf(Component component)
        {
            return component.messages ?? (component.messages = MessagesOf(component.GetType()));
        }

        private static Messages MessagesOf(Type type)
        {
            if (!messages.TryGetValue(type, out Messages m))
            {
                m = new Messages(type);
                messages[type] = m;
            }
            return m;
        }

        /// <summary>The engine messages a type defines, found by name as Unity does (any access, most derived first).</summary>
        internal sealed class Messages
        {
            public readonly MethodInfo Awake;
            public readonly MethodInfo OnEnable;
            public readonly MethodInfo Start;
            public readonly MethodInfo FixedUpdate;
            public readonly MethodInfo Update;
            public readonly MethodInfo LateUpdate;
            public readonly MethodInfo OnDisable;
            public readonly MethodInfo OnDestroy;
            public readonly MethodInfo OnApplicationQuit;
            public readonly bool InFrame;

            public Messages(Type type)
            {
                Awake = Find(type, "Awake", Type.EmptyTypes);
                OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
                Start = Find(type, "Start", Type.EmptyTypes);
                FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
                Update = Find(type, "Update", Type.EmptyTypes);
                LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
                OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
                OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
                OnApplicationQuit = Find(type, "OnApplicationQuit", Type.EmptyTypes);
                InFrame = Start != null || FixedUpdate != null || Update != null || LateUpdate != null;
            }

            private static MethodInfo Find(Type type, string name, Type[] parameters)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
                    if (method != null && !method.IsGenericMethodDefinition)
                    {
                        return method;
                    }
                }
                return null;
            }
        }
    }
}

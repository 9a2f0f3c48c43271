using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Pools instances per prefab. Spawned objects are reused after Recycle; recycled objects are
    /// inactive and have no parent.
    /// </summary>
    public static class ObjectPool
    {
        /// <summary>Free (recycled) instances of each prefab.</summary>
        private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects =
            new Dictionary<GameObject, List<GameObject>>();

        /// <summary>The prefab of every instance the pool made, free or in use.</summary>
        private static readonly Dictionary<GameObject, GameObject> instancePrefabs =
            new Dictionary<GameObject, GameObject>();

        /// <summary>Instances handed out by Spawn and not yet recycled.</summary>
        private static readonly HashSet<GameObject> spawnedObjects = new HashSet<GameObject>();

        /// <summary>
        /// Makes size inactive instances of the prefab ready. Does nothing when the prefab already
        /// has a pool.
        /// </summary>
        public static void CreatePool(GameObject prefab, int size)
        {
            if (prefab == null || pooledObjects.ContainsKey(prefab))
            {
                return;
            }

            var list = new List<GameObject>();
            pooledObjects.Add(prefab, list);

            for (var i = 0; i < size; i++)
            {
                var obj = InstantiateInactive(prefab);
                instancePrefabs[obj] = prefab;
                list.Add(obj);
            }
        }

        /// <summary>
        /// Instantiates an inactive copy, so the copy wakes only once it is placed and activated.
        /// </summary>
        private static GameObject InstantiateInactive(GameObject prefab)
        {
            var wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            var obj = Object.Instantiate(prefab);
            prefab.SetActive(wasActive);
            return obj;
        }

        public static GameObject Spawn(this GameObject prefab)
        {
            return Spawn(prefab, null, Vector3.zero, Quaternion.identity);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent)
        {
            return Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
        }

        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition)
        {
            return Spawn(prefab, parent, localPosition, Quaternion.identity);
        }

        /// <summary>
        /// Takes a free instance of the prefab, or makes a new one, places it under parent at the
        /// given local position and rotation, then activates it.
        /// </summary>
        public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition,
            Quaternion localRotation)
        {
            List<GameObject> list;
            if (!pooledObjects.TryGetValue(prefab, out list))
            {
                list = new List<GameObject>();
                pooledObjects.Add(prefab, list);
            }

            GameObject obj = null;
            // Instances destroyed from outside (e.g. by a scene load) are dropped.
            while (obj == null && list.Count > 0)
            {
                obj = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                if (obj == null)
                {
                    instancePrefabs.Remove(obj);
                }
            }

            if (obj == null)
            {
                obj = InstantiateInactive(prefab);
                instancePrefabs[obj] = prefab;
            }

            var objTransform = obj.transform;
            objTransform.SetParent(parent, false);
            objTransform.localPosition = localPosition;
            objTransform.localRotation = localRotation;
            spawnedObjects.Add(obj);
            obj.SetActive(true);

            return obj;
        }

        /// <summary>
        /// Deactivates the object, detaches it and returns it to its prefab's pool. An object that
        /// did not come from the pool is destroyed; one already recycled is left as it is.
        /// </summary>
        public static void Recycle(this GameObject obj)
        {
            if (obj == null)
            {
                // A destroyed instance is forgotten.
                if (!ReferenceEquals(obj, null))
                {
                    spawnedObjects.Remove(obj);
                    instancePrefabs.Remove(obj);
                }

                return;
            }

            if (spawnedObjects.Remove(obj))
            {
                obj.SetActive(false);
                obj.transform.SetParent(null);
                pooledObjects[instancePrefabs[obj]].Add(obj);
            }
            else if (!instancePrefabs.ContainsKey(obj))
            {
                Object.Destroy(obj);
            }
        }

        public static void Recycle(this Transform obj)
        {
            if (obj == null)
            {
                return;
            }

            obj.gameObject.Recycle();
        }

        /// <summary>Recycles every spawned object.</summary>
        public static void RecycleAll()
        {
            foreach (var obj in new List<GameObject>(spawnedObjects))
            {
                obj.Recycle();
            }
        }
    }
}

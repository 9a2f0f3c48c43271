/*
 * Gives each MonoBehaviour type T one shared instance through the static Instance property: the
 * first access searches the scene, caches what it finds, and creates a new GameObject carrying T
 * when nothing exists. The static fields are per closed generic type, so each T has its own cache
 * and lock.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;
        private static object _lock = new object();

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    // Unity's overloaded null check treats a destroyed object as null, so a
                    // destroyed instance is searched for again.
                    if (instance == null)
                    {
                        instance = (T)FindObjectOfType(typeof(T));

                        // With duplicates present, the error is logged and whichever object
                        // FindObjectOfType returned is used.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Singleton] Something went really wrong " +
                                " - there should never be more than 1 singleton!" +
                                " Reopening the scene might fix it.");
                            return instance;
                        }

                        // Nothing in the scene: a new GameObject named "(singleton) " plus the
                        // type name is created to hold T.
                        if (instance == null)
                        {
                            var singleton = new GameObject();
                            instance = singleton.AddComponent<T>();
                            singleton.name = "(singleton) " + typeof(T).ToString();
                        }
                    }

                    return instance;
                }
            }
        }
    }
}

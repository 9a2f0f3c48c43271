// Stand-in for the publishing SDK's PsdkSingleton<T>: one scene object per SDK service, made on first use.
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// Gives the one instance of an SDK service. The service lives on its own GameObject, made on
    /// first use; it goes with the scene, so a reloaded scene (or a reset engine) gets a fresh one
    /// with no handlers left from destroyed objects.
    /// </summary>
    public static class PsdkSingleton<T> where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>The service, made on a new GameObject when there is none alive.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var holder = new GameObject("(psdk) " + typeof(T).Name);
                    instance = holder.AddComponent<T>();
                }

                return instance;
            }
        }
    }
}

// Stand-in for UnityEngine.SceneManagement's SceneManager: loads a scene by running the builder the host registered for it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes by build index, each a builder the host registered.</summary>
    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        /// <summary>Host side: LoadScene(buildIndex) runs build inside EngineHost.Load.</summary>
        public static void Register(int buildIndex, Action build)
        {
            builders[buildIndex] = build;
        }

        /// <summary>At the end of the current frame (at once outside a frame): destroys the scene's objects, then builds scene sceneBuildIndex.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.TryGetValue(sceneBuildIndex, out Action build))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            EngineHost.RequestSceneLoad(build);
        }
    }
}

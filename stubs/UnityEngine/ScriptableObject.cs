// Stand-in for UnityEngine's ScriptableObject: data assets made by CreateInstance.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A data asset; never updated. Its Awake and OnEnable run when it is created.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject asset;
            try
            {
                asset = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            EngineHost.AssetCreated(asset);
            return asset;
        }
    }
}

// Stand-in for UnityEngine.Serialization's FormerlySerializedAs: an old field name for the serializer; no effect.
using System;

namespace UnityEngine.Serialization
{
    /// <summary>Names the field had before; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

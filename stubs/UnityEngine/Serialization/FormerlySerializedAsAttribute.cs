// Stand-in for UnityEngine.Serialization's FormerlySerializedAs (its namespace is imported by BackgroundSoundController; the attribute is unused).
using System;

namespace UnityEngine.Serialization
{
    /// <summary>Names the field had before; unused here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
    }
}

// Sets serialized fields by name, as Unity's scene and asset loader does.
using System;
using System.Reflection;

/// <summary>Sets a field by name on an object, looking through its base types.</summary>
internal static class Fields
{
    /// <summary>Sets the instance field <paramref name="field"/> of target (public or not) to value; throws when there is none.</summary>
    public static void Set(object target, string field, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, flags);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().FullName, field);
    }
}

// Sets serialized fields by name, as Unity's scene and asset loader does, and reads them for `show`.
using System;
using System.Reflection;

/// <summary>Finds, sets and reads a field by name on an object, looking through its base types.</summary>
public static class Fields
{
    /// <summary>The field of that name on type or a base type (public or not, instance or static); throws when there is none.</summary>
    public static FieldInfo Find(Type type, string field)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo info = t.GetField(field, flags);
            if (info != null)
            {
                return info;
            }
        }
        throw new MissingFieldException(type.FullName, field);
    }

    /// <summary>Sets the field <paramref name="field"/> of target to value.</summary>
    public static void Set(object target, string field, object value)
    {
        Find(target.GetType(), field).SetValue(target, value);
    }

    /// <summary>Reads the field <paramref name="field"/> of target.</summary>
    public static T Get<T>(object target, string field)
    {
        return (T)Find(target.GetType(), field).GetValue(target);
    }
}

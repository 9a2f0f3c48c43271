// Stand-in for UnityEngine's Object: names, null-after-Destroy equality, Instantiate, Destroy and FindObjectOfType(s).
using System;

namespace UnityEngine
{
    /// <summary>Base of every engine object; compares equal to null once destroyed.</summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        /// <summary>The object's name; a component's name is its GameObject's.</summary>
        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        internal Object CloneMembers() => (Object)MemberwiseClone();

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>True for an object that exists and is not destroyed.</summary>
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => GetName() + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, false, default, default);
        }

        /// <summary>Destroys obj at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys obj after t seconds of scaled time, at the end of that frame.</summary>
        public static void Destroy(Object obj, float t)
        {
            EngineHost.ScheduleDestroy(obj, t);
        }

        /// <summary>The first component (or GameObject) of the type on an object active in the scene; prefabs are not searched.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = EngineHost.FindObjects(typeof(T), true);
            return found.Length > 0 ? (T)found[0] : null;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = EngineHost.FindObjects(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = EngineHost.FindObjects(typeof(T), false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        public static Object[] FindObjectsOfType(Type type) => EngineHost.FindObjects(type, false);
    }
}

/*
 * Declares generic save and load operations, addressed either by a full file path or by a file
 * name under resources or persistent data.
 */
namespace Assets.Scripts.Tools
{
    /// <summary>Interface for classes which provide serializing and deserializing.</summary>
    public interface ISerializer
    {
        void Serialize<T>(string fullFilePath, T data);
        void SerializeToResources<T>(string fileName, T data);
        void SerializeToPersistentData<T>(string fileName, T data);

        /// <summary>
        /// Reports success through the returned bool and delivers the value through result.
        /// </summary>
        bool TryDeserialize<T>(string fullFilePath, out T result);
        bool TryDeserializeFromPersistentData<T>(string fileName, out T result);

        /// <summary>
        /// Returns the value directly, with no success flag.
        /// </summary>
        T DeserializeFromResources<T>(string fileName);
    }
}

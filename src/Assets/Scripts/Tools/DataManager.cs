/*
 * Picks one ISerializer in the constructor and forwards every save and load call to it, so callers
 * choose a storage format once and then use the same methods whatever the format.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class DataManager
    {
        public enum SerializerType
        {
            Binary,
            Json,
            PlayerPrefs
        }

        private readonly ISerializer serializer;

        /// <summary>
        /// Unlisted enum values fall back to the JSON serializer, the same as Json.
        /// </summary>
        public DataManager(SerializerType serializerType)
        {
            switch (serializerType)
            {
                case SerializerType.Binary:
                    serializer = new BinarySerializer();
                    break;
                case SerializerType.Json:
                    serializer = new JsonSerializer();
                    break;
                case SerializerType.PlayerPrefs:
                    // With this option, file names and paths are used as PlayerPrefs keys, not as
                    // file locations.
                    serializer = new JsonToPlayerPrefs();
                    break;
                default:
                    serializer = new JsonSerializer();
                    break;
            }
        }

        public void Save<T>(string fullFilePath, T data)
        {
            serializer.Serialize(fullFilePath, data);
        }

        public void SaveToPersistentData<T>(string fileName, T data)
        {
            serializer.SerializeToPersistentData(fileName, data);
        }

        public void SaveToResources<T>(string fileName, T data)
        {
            serializer.SerializeToResources(fileName, data);
        }

        /// <summary>
        /// The bool reports whether the serializer produced data; with JsonToPlayerPrefs, a false
        /// result leaves default in result.
        /// </summary>
        public bool TryLoad<T>(string fullFilePath, out T result)
        {
            return serializer.TryDeserialize(fullFilePath, out result);
        }

        public bool TryLoadFromPersistentData<T>(string fileName, out T result)
        {
            return serializer.TryDeserializeFromPersistentData(fileName, out result);
        }

        public T LoadFromResources<T>(string fileName)
        {
            return serializer.DeserializeFromResources<T>(fileName);
        }
    }
}

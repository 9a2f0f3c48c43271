using System;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Writes and reads binary files holding the data's JsonUtility text. Resources hold text
    /// assets, so the Resources variants read and write plain JSON as JsonSerializer does.
    /// </summary>
    public class BinarySerializer : ISerializer
    {
        private readonly JsonSerializer resourcesSerializer = new JsonSerializer();

        public void Serialize<T>(string fullFilePath, T data)
        {
            try
            {
                using (var writer = new BinaryWriter(File.Create(fullFilePath)))
                {
                    writer.Write(JsonUtility.ToJson(data));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save data: " + e);
            }
        }

        public void SerializeToPersistentData<T>(string fileName, T data)
        {
            Serialize(Path.Combine(Application.persistentDataPath, fileName), data);
        }

        public void SerializeToResources<T>(string fileName, T data)
        {
            resourcesSerializer.SerializeToResources(fileName, data);
        }

        /// <summary>
        /// Returns false with result set to default when the file is missing or does not parse.
        /// </summary>
        public bool TryDeserialize<T>(string fullFilePath, out T result)
        {
            result = default;
            if (!File.Exists(fullFilePath))
            {
                return false;
            }

            try
            {
                using (var reader = new BinaryReader(File.OpenRead(fullFilePath)))
                {
                    result = JsonUtility.FromJson<T>(reader.ReadString());
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                result = default;
                return false;
            }

            return true;
        }

        public bool TryDeserializeFromPersistentData<T>(string fileName, out T result)
        {
            return TryDeserialize(Path.Combine(Application.persistentDataPath, fileName), out result);
        }

        public T DeserializeFromResources<T>(string fileName)
        {
            return resourcesSerializer.DeserializeFromResources<T>(fileName);
        }
    }
}

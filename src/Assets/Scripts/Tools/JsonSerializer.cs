using System;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Writes and reads JsonUtility text files. Persistent-data names are files in
    /// Application.persistentDataPath; Resources names are text assets without extension.
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        public void Serialize<T>(string fullFilePath, T data)
        {
            try
            {
                var jsonData = JsonUtility.ToJson(data, true);
                File.WriteAllText(fullFilePath, jsonData);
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

        /// <summary>
        /// Writes fileName.json into the Resources folder under Application.dataPath.
        /// </summary>
        public void SerializeToResources<T>(string fileName, T data)
        {
            var resourcesPath = Path.Combine(Application.dataPath, "Resources");
            Directory.CreateDirectory(resourcesPath);
            Serialize(Path.Combine(resourcesPath, fileName + ".json"), data);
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
                result = JsonUtility.FromJson<T>(File.ReadAllText(fullFilePath));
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

        /// <summary>
        /// Parses the text asset Resources.Load gives for fileName; default when there is none.
        /// </summary>
        public T DeserializeFromResources<T>(string fileName)
        {
            var textAsset = Resources.Load<TextAsset>(fileName);
            if (textAsset == null)
            {
                Debug.LogError("Failed to load resource: " + fileName);
                return default;
            }

            return JsonUtility.FromJson<T>(textAsset.text);
        }
    }
}

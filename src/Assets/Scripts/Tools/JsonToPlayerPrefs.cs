/*
 * Implements ISerializer over PlayerPrefs: each object is stored as a pretty-printed JSON string
 * under a key and read back with JsonUtility. The persistent-data and resources variants use their
 * name as that same key, so all three save methods write to one place. Failures are logged, not
 * thrown: a failed save stores nothing, and loads return default or false.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public class JsonToPlayerPrefs : ISerializer
    {
        public void Serialize<T>(string keyName, T data)
        {
            try
            {
                // Passing true to ToJson adds indentation, which makes the stored string longer
                // but readable.
                var jsonData = JsonUtility.ToJson(data, true);
                PlayerPrefs.SetString(keyName, jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save data: " + e);
            }
        }

        public void SerializeToPersistentData<T>(string keyName, T data)
        {
            Serialize(keyName, data);
        }

        public void SerializeToResources<T>(string keyName, T data)
        {
            Serialize(keyName, data);
        }

        public T Deserialize<T>(string keyName)
        {
            var jsonData = PlayerPrefs.GetString(keyName, string.Empty);
            // The empty default for a missing key means an absent save and an empty stored string
            // both come back as default(T).
            if (string.IsNullOrEmpty(jsonData))
            {
                return default;
            }

            T result;

            try
            {
                result = JsonUtility.FromJson<T>(jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                return default;
            }

            return result;
        }

        /// <summary>
        /// Behaves the same as Deserialize; nothing is read from the Resources folder.
        /// </summary>
        public T DeserializeFromResources<T>(string keyName)
        {
            var jsonData = PlayerPrefs.GetString(keyName, string.Empty);
            if (string.IsNullOrEmpty(jsonData))
            {
                return default;
            }

            T result;

            try
            {
                result = JsonUtility.FromJson<T>(jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                return default;
            }

            return result;
        }

        /// <summary>
        /// Returns false, with default in result, both when the key is missing or empty and when
        /// parsing throws, so the return value does not tell the two cases apart.
        /// </summary>
        public bool TryDeserialize<T>(string keyName, out T result)
        {
            var jsonData = PlayerPrefs.GetString(keyName, string.Empty);
            if (string.IsNullOrEmpty(jsonData))
            {
                result = default;
                return false;
            }

            try
            {
                result = JsonUtility.FromJson<T>(jsonData);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                result = default;
                return false;
            }

            return true;
        }

        public bool TryDeserializeFromPersistentData<T>(string keyName, out T result)
        {
            return TryDeserialize(keyName, out result);
        }
    }
}

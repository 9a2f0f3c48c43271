// Stand-in for UnityEngine's PlayerPrefs: kept in memory, loaded from and saved to PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Ints and strings by key; the file is read at first use and written by Save (and at quit).</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        /// <summary>
        /// Unity keeps preferences in the platform's own store, such as the registry on Windows or
        /// a plist on macOS, not in a JSON file under persistentDataPath as this stub does.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = Read();
                }
                return values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>Forgets every key (in memory; Save writes the empty set).</summary>
        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>Writes every key to the file.</summary>
        public static void Save()
        {
            Dictionary<string, object> current = Values;
            using (FileStream stream = File.Create(FilePath))
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                foreach (KeyValuePair<string, object> pair in current)
                {
                    if (pair.Value is int number)
                    {
                        writer.WriteNumber(pair.Key, number);
                    }
                    else
                    {
                        writer.WriteString(pair.Key, (string)pair.Value);
                    }
                }
                writer.WriteEndObject();
            }
        }

        /// <summary>Drops what is in memory, so the next use reads the file again.</summary>
        internal static void Reload()
        {
            values = null;
        }

        private static Dictionary<string, object> Read()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        if (property.Value.ValueKind == JsonValueKind.Number && property.Value.TryGetInt32(out int number))
                        {
                            result[property.Name] = number;
                        }
                        else if (property.Value.ValueKind == JsonValueKind.String)
                        {
                            result[property.Name] = property.Value.GetString();
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("PlayerPrefs file unreadable, starting empty: " + e.Message);
            }
            return result;
        }
    }
}

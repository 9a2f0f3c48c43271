// Stand-in for UnityEngine's JsonUtility: public and [SerializeField] fields as JSON, enums as numbers.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Writes and reads the serialized fields of plain [Serializable] classes (lists, arrays, nested classes, engine structs).</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>A new T from the JSON; fields the JSON lacks keep what T's constructor set.</summary>
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                object result = FieldRules.NewInstance(type);
                ReadFields(result, type, document.RootElement, 0);
                return result;
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= 10)
            {
                foreach (FieldInfo field in FieldRules.Serialized(type))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type == typeof(char))
            {
                writer.WriteNumberValue((char)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                // Every object reference is written with instanceID 0 in this stub, unlike Unity,
                // which writes the referenced object's own instance id.
                writer.WriteNumber("instanceID", 0);
                writer.WriteEndObject();
            }
            else if (FieldRules.ElementType(type) is Type element)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? FieldRules.NewInstance(type), type, depth);
            }
        }

        private static void ReadFields(object target, Type type, JsonElement json, int depth)
        {
            foreach (FieldInfo field in FieldRules.Serialized(type))
            {
                if (json.TryGetProperty(field.Name, out JsonElement value))
                {
                    field.SetValue(target, ReadValue(value, field.FieldType, field.GetValue(target), depth + 1));
                }
            }
        }

        private static object ReadValue(JsonElement json, Type type, object existing, int depth)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? existing : null;
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, json.GetString(), true)
                    : Enum.ToObject(type, json.TryGetInt64(out long number) ? number : (long)json.GetDouble());
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.Number ? json.GetDouble() != 0 : json.GetBoolean();
            }
            if (type == typeof(float))
            {
                return json.GetSingle();
            }
            if (type == typeof(double))
            {
                return json.GetDouble();
            }
            if (type.IsPrimitive)
            {
                object number = json.TryGetInt64(out long whole) ? whole : (object)(long)json.GetDouble();
                return Convert.ChangeType(number, type);
            }
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return existing;
            }
            if (FieldRules.ElementType(type) is Type element)
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return existing;
                }
                IList items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    items.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth));
                }
                if (!type.IsArray)
                {
                    return items;
                }
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (json.ValueKind != JsonValueKind.Object || depth > 10)
            {
                return existing;
            }
            object result = existing ?? FieldRules.NewInstance(type);
            ReadFields(result, type, json, depth);
            return result;
        }
    }
}

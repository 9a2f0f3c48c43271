// Stand-in for UnityEngine's Resources and TextAsset: text files from the output's Assets/Resources, other assets registered by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>A text file loaded from Resources; its name is the file name without extension.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public override string ToString() => text;
    }

    /// <summary>Assets by path: what the host registered, else text files under AppContext.BaseDirectory/Assets/Resources.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

        private static string Folder => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        /// <summary>Host side: Load(path) gives asset from now on.</summary>
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
        }

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>The asset at path (no extension), or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out Object asset) && asset is T found && found != null)
            {
                return found;
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in new[] { ".txt", ".json" })
                {
                    string file = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar) + extension);
                    if (File.Exists(file))
                    {
                        return (T)(Object)ReadText(file);
                    }
                }
            }
            return null;
        }

        /// <summary>Every asset of type T in the folder, sorted by name: registered ones and, for TextAsset, the folder's files.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            SortedDictionary<string, T> found = new SortedDictionary<string, T>(StringComparer.Ordinal);
            string prefix = path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                if (pair.Key.StartsWith(prefix, StringComparison.Ordinal) && pair.Value is T asset && asset != null)
                {
                    found[pair.Key] = asset;
                }
            }
            string folder = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string key = prefix + Path.GetFileNameWithoutExtension(file);
                    if (!found.ContainsKey(key))
                    {
                        found[key] = (T)(Object)ReadText(file);
                    }
                }
            }
            T[] result = new T[found.Count];
            found.Values.CopyTo(result, 0);
            return result;
        }

        /// <summary>Nothing to unload; the operation is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        private static TextAsset ReadText(string file)
        {
            if (!texts.TryGetValue(file, out TextAsset asset) || asset == null)
            {
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                texts[file] = asset;
            }
            return asset;
        }
    }
}

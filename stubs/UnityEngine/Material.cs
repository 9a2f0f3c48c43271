// Stand-in for UnityEngine's Material, Shader and MaterialPropertyBlock: stored property values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader asset; also maps property names to ids.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>A stable id for a property name, the same for every call with that name.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    /// <summary>A material: keeps the colours, floats and texture offsets it is given.</summary>
    public class Material : Object
    {
        private Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();

        public Material()
        {
        }

        /// <summary>A copy of source with its name and every stored property.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            colors = new Dictionary<int, Color>(source.Colors);
            floats = new Dictionary<int, float>(source.Floats);
            offsets = new Dictionary<int, Vector2>(source.Offsets);
        }

        // The dictionaries are rebuilt when an Instantiate copy did not run the field initialisers.
        private Dictionary<int, Color> Colors => colors ??= new Dictionary<int, Color>();
        private Dictionary<int, float> Floats => floats ??= new Dictionary<int, float>();
        private Dictionary<int, Vector2> Offsets => offsets ??= new Dictionary<int, Vector2>();

        public Shader shader { get; set; }

        /// <summary>The renderer whose .material made this copy (null for a shared material).</summary>
        internal Renderer instanceOwner;

        /// <summary>The "_Color" property (white until set).</summary>
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        /// <summary>The stored colour (white when never set).</summary>
        public Color GetColor(int nameID) => Colors.TryGetValue(nameID, out Color c) ? c : Color.white;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => Colors[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => Floats[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetTextureOffset(string name, Vector2 value) => Offsets[Shader.PropertyToID(name)] = value;
    }

    /// <summary>Per-renderer property overrides: keeps what it is given.</summary>
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
    }
}

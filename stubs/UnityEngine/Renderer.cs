// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer and MeshFilter: stored values, nothing drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Draws nothing; keeps its enabled flag, materials, shadow mode and property block.</summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        private MaterialPropertyBlock propertyBlock;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public ShadowCastingMode shadowCastingMode { get => m_ShadowCastingMode; set => m_ShadowCastingMode = value; }

        /// <summary>The material as assigned, shared with whoever else uses it.</summary>
        public Material sharedMaterial
        {
            get => m_Material;
            set => m_Material = value;
        }

        /// <summary>
        /// This renderer's own material: the first read replaces the shared material with a copy
        /// (named "... (Instance)"), as Unity does; setting it assigns the given one.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Material != null && !ReferenceEquals(m_Material.instanceOwner, this))
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Material.instanceOwner = this;
                }
                return m_Material;
            }
            set => sharedMaterial = value;
        }

        /// <summary>Keeps the block (Unity copies its values).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = properties;
        }
    }

    /// <summary>Renderer for a MeshFilter's mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Renderer for a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }

    /// <summary>Renderer for a sprite, with a tint colour.</summary>
    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        /// <summary>The mesh (not copied on read here, so its name stays as given).</summary>
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }
}

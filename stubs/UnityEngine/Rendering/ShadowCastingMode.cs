// Stand-in for UnityEngine.Rendering's ShadowCastingMode: how a renderer casts shadows.
namespace UnityEngine.Rendering
{
    /// <summary>How a renderer casts shadows (stored only).</summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}

// Stand-in for UnityEngine's Mesh: a named mesh asset with no geometry.
namespace UnityEngine
{
    /// <summary>A mesh asset; only its name matters here.</summary>
    public class Mesh : Object
    {
        public Mesh()
        {
        }
    }
}

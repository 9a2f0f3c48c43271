// Stand-in for UnityEngine's Camera: stores its settings; Render draws nothing.
namespace UnityEngine
{
    /// <summary>A camera that renders nothing.</summary>
    public class Camera : Behaviour
    {
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        [field: SerializeField] public float aspect { get; set; } = 1080f / 1920f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>Does nothing.</summary>
        public void Render()
        {
        }

        /// <summary>
        /// A stand-in projection: the camera's position plus the screen point, unscaled (x, y in
        /// pixels, z the depth). Only particle spawn points use it.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + position;
        }
    }
}

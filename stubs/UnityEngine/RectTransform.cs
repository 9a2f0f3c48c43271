// Stand-in for UnityEngine's RectTransform: a UI transform whose anchored position is its local x and y.
namespace UnityEngine
{
    /// <summary>A Transform for UI; the anchors are taken as centred, so anchoredPosition is localPosition's x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPositionValue.x, localPositionValue.y);
            set => localPositionValue = new Vector3(value.x, value.y, localPositionValue.z);
        }
    }
}

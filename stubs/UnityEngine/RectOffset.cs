// Stand-in for UnityEngine's RectOffset: padding on four sides.
using System;

namespace UnityEngine
{
    /// <summary>Offsets of the four sides of a rectangle, in pixels.</summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}

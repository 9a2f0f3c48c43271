namespace Assets.Scripts.Tools
{
    /// <summary>Defines the direction of animation.</summary>
    public enum ScaleDirection
    {
        /// <summary>
        /// Six directions covering both signs of each of three axes.
        /// </summary>
        Up,
        Down,
        Left,
        Right,
        Back,
        Forward
    }
}

namespace Assets.Scripts.Themes
{
    /// <summary>Defines types of ground tiles.</summary>
    public enum GroundType 
    {
        /// <summary>
        /// The Cube members are not in numeric order: Cube6 precedes Cube5, so ordinal values don't
        /// follow the digits.
        /// </summary>
        Clear,
        Cube2,
        Cube3,
        Cube6,
        Cube5,
        Cube8,
        Cube1,
        Cube4
    }
}

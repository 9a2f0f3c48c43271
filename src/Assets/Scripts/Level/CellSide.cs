namespace Assets.Scripts.Level
{
    /// <summary>Defines sides of cell.</summary>
    public enum CellSide
    {
        /// <summary>
        /// There are only three sides and no bottom. Top is 0, Left 1 and Right 2.
        /// </summary>
        Top,
        Left,
        Right
    }
}

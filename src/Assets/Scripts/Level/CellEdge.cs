/*
 * Names the four cell edges, with implicit values 0 (Up) through 3 (Right).
 */
namespace Assets.Scripts.Level
{
    /// <summary>Defines cell edges.</summary>
    public enum CellEdge
    {
        Up,
        Down,
        Left,
        Right
    }
}

/*
 * Enumerates cell kinds, with implicit values 0 for Clear through 10 for GhostBonus; reordering
 * shifts those numbers.
 */
namespace Assets.Scripts.Level
{
    /// <summary>Defines types of cell.</summary>
    public enum CellType
    {
        Clear,
        Pit,
        TopStuff,
        Coin,
        Chest,
        Cube,
        RollingObstacle,
        TrapObstacle,
        ShovelBonus,
        SlowMotionBonus,
        GhostBonus
    }
}

namespace Assets.Scripts.Level
{
    /// <summary>Defines types of obstacle.</summary>
    public enum ObstacleType
    {
        /// <summary>
        /// Pit is 0 and so is the default value. Wall has no matching CellType member.
        /// </summary>
        Pit,
        Wall,
        Trap,
        RollingObstacle
    }
}

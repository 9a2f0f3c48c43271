namespace Assets.Scripts.Obstacles
{
    /// <summary>Interface for all obstacles.</summary>
    public interface IObstacle
    {
        /// <summary>
        /// This takes no arguments, so the implementer must reach any player state it needs by
        /// itself.
        /// </summary>
        void CollidedWithPlayer();
    }
}

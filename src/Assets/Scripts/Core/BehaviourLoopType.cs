namespace Assets.Scripts.Core
{
    /// <summary>Defines looping type of behaviour property.</summary>
    public enum BehaviourLoopType
    {
        /// <summary>
        /// Members take values 0 to 3 in declared order, so inserting or reordering changes their
        /// numbers.
        /// </summary>
        Width,
        Depth,
        Height,
        Position
    }
}

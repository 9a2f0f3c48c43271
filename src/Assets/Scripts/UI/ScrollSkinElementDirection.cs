namespace Assets.Scripts.UI
{
    /// <summary>Defines directions of animation of scroll.</summary>
    public enum ScrollSkinElementDirection : int
    {
        /// <summary>
        /// This has an explicit int base. Two directions move into the center and two move out of
        /// it.
        /// </summary>
        FromRightToCenter,
        FromLeftToCenter,
        FromCenterToLeft,
        FromCenterToRight
    }
}

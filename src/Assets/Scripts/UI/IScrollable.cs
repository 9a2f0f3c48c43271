namespace Assets.Scripts.UI
{
    /// <summary>Interface for navigation in menu.</summary>
    public interface IScrollable
    {
        /// <summary>
        /// Next, previous and click are the whole input set for menu navigation.
        /// </summary>
        void OnScrollNext();
        void OnScrollPrevious();
        void OnScrollClick();
    }
}

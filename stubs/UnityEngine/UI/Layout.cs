// Stand-in for UnityEngine.UI's LayoutGroup, HorizontalLayoutGroup and LayoutRebuilder: padding stored, no layout done.
namespace UnityEngine.UI
{
    /// <summary>Lays out its children (not done here); keeps its padding.</summary>
    public abstract class LayoutGroup : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get => m_Padding ??= new RectOffset();
            set => m_Padding = value;
        }
    }

    /// <summary>Lays out its children in a row (not done here).</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    /// <summary>Layout rebuilds (nothing to rebuild here).</summary>
    public static class LayoutRebuilder
    {
        /// <summary>Does nothing.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}

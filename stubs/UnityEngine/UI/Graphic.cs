// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, RawImage and Text: stored values, nothing drawn.
namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour that may catch pointer events.</summary>
    public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
    }

    /// <summary>A Graphic that a mask may clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }

        /// <summary>Does nothing (sizes are not tracked).</summary>
        public void SetNativeSize()
        {
        }
    }

    /// <summary>Shows a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    /// <summary>A legacy text label.</summary>
    public class Text : MaskableGraphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }
}

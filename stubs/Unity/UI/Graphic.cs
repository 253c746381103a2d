// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage), masks, GraphicRaycaster and CanvasScaler: they keep what they would draw.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>Whether the event system's raycasts hit this graphic.</summary>
        public virtual bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite { get; set; }

        public Type type { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    /// <summary>Clips raycasts to its rect.</summary>
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    /// <summary>Clips raycasts to its rect.</summary>
    public class RectMask2D : UIBehaviour
    {
    }

    /// <summary>Raycasts go through EventSystem.RaycastAll, which needs nothing from this component.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }

    /// <summary>Keeps no settings: the code sets each canvas's scaleFactor itself.</summary>
    public class CanvasScaler : UIBehaviour
    {
    }
}

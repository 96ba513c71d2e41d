// Stand-in for UnityEngine.UI.MaskableGraphic (Unity uGUI): a Graphic that masks can clip.
namespace UnityEngine.UI
{
    /// <summary>A Graphic that masks can clip (no clipping on this host).</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}

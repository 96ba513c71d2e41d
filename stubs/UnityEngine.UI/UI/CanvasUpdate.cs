// Stand-in for UnityEngine.UI.CanvasUpdate (Unity uGUI): stages of a canvas rebuild.
namespace UnityEngine.UI
{
    /// <summary>Stage of a canvas rebuild.</summary>
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }
}

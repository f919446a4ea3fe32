// Stand-in for Unity's UnityEngine.UI.MaskableGraphic: a Graphic that a Mask could clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}

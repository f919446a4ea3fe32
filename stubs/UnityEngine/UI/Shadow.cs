// Stand-in for Unity's UnityEngine.UI.Shadow: a mesh effect; changes nothing here.
namespace UnityEngine.UI
{
    public class Shadow : BaseMeshEffect
    {
    }
}

// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer: a Renderer for a skinned mesh; nothing is skinned.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}

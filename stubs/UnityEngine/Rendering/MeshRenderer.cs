// Stand-in for Unity's UnityEngine.MeshRenderer: a Renderer for the mesh of the object's MeshFilter.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
